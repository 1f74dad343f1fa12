/// <summary>
/// Each constant is the two-letter command code exchanged with the phone device. Some are requests
/// sent by this program, others are reports the device raises. The values must match what the
/// device uses, so renaming a constant is harmless but changing a value is not. All codes here are
/// distinct, so a received code maps to at most one name.
/// </summary>
public static class  TelephoneProtocol
{
    /// <summary>
    /// 初始化
    /// </summary>
    public const string Init = "aa";

    /// <summary>
    /// 获得设备生产厂商
    /// </summary>
    public const string Get_CGMI = "ab";

    /// <summary>
    /// 获得设备型号
    /// </summary>
    public const string Get_CGMR = "ac";

    /// <summary>
    /// 获取设备序列号IMEI
    /// </summary>
    public const string Get_IMEI = "ad";

    /// <summary>
    /// 获取设备状态
    /// </summary>
    public const string Get_NETSTAUS = "ag";

    /// <summary>
    /// 获得设备硬件信息
    /// </summary>
    public const string Get_HARD = "ai";

    /// <summary>
    /// 拨打电话
    /// </summary>
    public const string Call_Number = "ak";

    /// <summary>
    /// 挂断电话
    /// </summary>
    public const string Hang_Up = "al";

    /// <summary>
    /// 接听电话
    /// </summary>
    public const string Answer_Pone = "ar";

    /// <summary>
    /// 发送短信
    /// </summary>
    public const string Sms_Send = "an";

    /// <summary>
    /// 问候语
    /// </summary>
    public const string Greet = "az";

    /// <summary>
    /// 通话录音状况上报
    /// </summary>
    public const string Call_Record_Report = "av";

    /// <summary>
    /// 新电话来电上报
    /// </summary>
    public const string Phone_Call_Report = "bj";

    /// <summary>
    /// 新建通话上报
    /// </summary>
    public const string Call_Report = "aw";

    /// <summary>
    /// 通话结束上报
    /// </summary>
    public const string Call_END = "au";

    /// <summary>
    /// 声卡免提状态
    /// </summary>
    public const string Hands_Free_Status = "as";

    /// <summary>
    /// 手柄免提状态上报
    /// </summary>
    public const string Hands_Handl_Status = "at";

    /// <summary>
    /// 正在通话状况查询
    /// </summary>
    public const string Current_Call_Status = "bh";

    /// <summary>
    /// 副机拨打电话
    /// </summary>
    public const string EarCall_Number = "cw";

    /// <summary>
    /// 副机接听电话
    /// </summary>
    public const string EarAnswer_Phone = "bx";

    /// <summary>
    /// 副机主叫线路就绪状态
    /// </summary>
    public const string EarExist_Check = "bz";

    /// <summary>
    /// 副机主叫线路状态上报
    /// </summary>
    public const string EarStatus_Report = "by";

    /// <summary>
    /// SIM卡在位状态检测
    /// </summary>
    public const string SIMExist_Check = "bl";

    /// <summary>
    /// 获得SIM的ID号,ICCID号
    /// </summary>
    public const string Get_ICCID = "bk";

    /// <summary>
    /// 设置本机默认拨号卡
    /// </summary>
    public const string Set_DefaultSIM = "bd";

    /// <summary>
    /// 设置来电显示状态
    /// </summary>
    public const string Set_NumberDisplay = "ap";


}
