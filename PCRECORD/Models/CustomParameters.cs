/*
 * Plain data holders with no change notification: the window title and corner radius, the four
 * theme brushes, and the fields typed into a new contact.
 */
using System.Windows.Media;

namespace PCRECORD.Models.CustomParameters
{
    /// <summary>
    /// 系统参数
    /// </summary>
    public class SystemParameters
    {
        public string SystemTitle { get; set; } = "PCRECORD";
        /// <summary>
        /// Corner radius in device-independent units, 8 by default.
        /// </summary>
        public double FrameworkElementCornerRadius { get; set; } = 8;
    }

    /// <summary>
    /// 主题皮肤颜色，由SystemThemeSkin设置
    /// </summary>
    public class WindowThemeParameters
    {
        /// <summary>
        /// Null until a skin is assigned.
        /// </summary>
        public SolidColorBrush WindowTheme0 { get; set; }
        public SolidColorBrush WindowTheme1 { get; set; }
        public SolidColorBrush WindowTheme2 { get; set; }
        public SolidColorBrush WindowTheme3 { get; set; }
    }

    /// <summary>
    /// 新建联系人窗口的输入（空字符串为未填写）
    /// </summary>
    public class phoneBook
    {
        /// <summary>
        /// Every field starts as an empty string rather than null, so checks on a new contact need
        /// no null test.
        /// </summary>
        public string PhoneNmae { get; set; } = "";
        public string Mobile_Number { get; set; } = "";
        public string Office_Number { get; set; } = "";
        public string Relation { get; set; } = "";
        public string Notes { get; set; } = "";
        public string Company_Name { get; set; } = "";
        public string Company_web { get; set; } = "";
        public string Company_email { get; set; } = "";
        public string Birthday { get; set; } = "";
    }
}
