//消息框的按钮组(Wnd_Message.Show的bnt参数)：即它Btn控制器的页
public static class Wnd_MessageBasic
{
    public static class MessageType
    {
        /// <summary>
        /// This is the only button-group value defined here.
        /// </summary>
        public const int OK_NO = 2;
    }
}
