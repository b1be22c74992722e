namespace XiaWorld
{
    //娱乐创造类型
    public enum g_emFunProduceType
    {
        None,
        Music, //琴音
        Painting, //书画
        Chess, //棋艺
        Poem, //诗词
    }
}
