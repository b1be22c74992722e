namespace XiaWorld
{
    //娱乐仰观类型
    public enum g_emFunLookSkyType
    {
        None = 0,

        Room = 1,  //茅屋仰观
        SunRise = 2,  //朝阳仰观
        SunDown = 3,  //夕阳仰观
        Moon = 4,   //明月仰观
        Star = 5,   //星空仰观
        Cloud = 6,   //卷云仰观
        Sky = 7,   //长空仰观
        Rain = 8,    //疾雨仰观
        Snow = 9,    //飞雪仰观
        ReadBook = 10, // 读书
        Dance = 11   //舞蹈
    }
}
