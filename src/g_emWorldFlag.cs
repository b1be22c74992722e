/*
 * World flags; only Magic_Prophesy, valued 1, is defined besides None.
 */
namespace XiaWorld
{
    public enum g_emWorldFlag
    {
        None = 0,
        Magic_Prophesy = 1,//预言术

    }
}
