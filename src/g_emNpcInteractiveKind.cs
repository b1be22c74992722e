namespace XiaWorld
{
    //二人互动类型
    public enum g_emNpcInteractiveKind
    {
        None = 0,

        SayHello = 1,//打招呼
        Talk = 2,   //聊天
        DeepTalk = 3, //深聊
        Neglect = 4, //冷落
        Quarrel = 5, //口角
        Insult = 6, //侮辱
        Fight = 7, //严重

        _LIKE = 8,

        Declaration = 9,//告白
        Amuse = 10,//调戏
        BeDeclaration = 11,//倾心
        _LOVE,
        Intimacy = 13,//亲密
        Tenderness = 14,//开房  

    }
}
