/*
 * Serves two roles: the print settings a Document carries, and the connection state kept for each
 * printer-list entry. AssignDeviceInfo copies only the five device-state fields, so the target
 * keeps its own print settings. PrinterHeaderHeight is static and shared by all instances.
 */
namespace LinePrint.Data
{
    /// <summary>
    /// 打印机信息：文件携带的打印设置，以及打印机列表保存的设备状态
    /// </summary>
    public class PrinterInfo
    {
        public static int PrinterHeaderHeight = 96;   //打印头高度（点）

        // 打印设置
        public int Darkness;        //深浅度
        public string CutMode;      //走刀模式
        public string PrintSpeed;   //打印速度
        public string IsMark69;     //6/9下划线

        // 设备状态
        public int DeviceHandle;
        public string Name;
        public string Status;
        public string WorkStatusInfo;
        public string OriginalMessage;

        /// <summary>
        /// 复制设备状态（句柄、名称、状态、工作状态、原始信息）
        /// </summary>
        public void AssignDeviceInfo(PrinterInfo device)
        {
            DeviceHandle = device.DeviceHandle;
            Name = device.Name;
            Status = device.Status;
            WorkStatusInfo = device.WorkStatusInfo;
            OriginalMessage = device.OriginalMessage;
        }
    }
}
