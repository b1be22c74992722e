// The button sets of a message box (Wnd_Message.Show's bnt): the page of its Btn controller.
public static class Wnd_MessageBasic
{
    public static class MessageType
    {
        public const int OK = 1;
        public const int OK_NO = 2;
    }
}
