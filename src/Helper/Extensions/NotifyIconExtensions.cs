using System.Reflection;
using System.Windows.Forms;

namespace torneTec.SetupGen.MasterSetup.Helper.Extensions
{
    public static class NotifyIconExtensions
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Sets a tooltip of up to 127 characters (the shell's limit); NotifyIcon.Text takes only 63.
        /// </summary>
        public static void SetLongText(this NotifyIcon notifyIcon, string text)
        {
            if (text != null && text.Length > 127)
            {
                text = text.Substring(0, 127);
            }
            typeof(NotifyIcon).GetField("text", Hidden).SetValue(notifyIcon, text);
            if ((bool)typeof(NotifyIcon).GetField("added", Hidden).GetValue(notifyIcon))
            {
                typeof(NotifyIcon).GetMethod("UpdateIcon", Hidden).Invoke(notifyIcon, new object[] { true });
            }
        }
    }
}
