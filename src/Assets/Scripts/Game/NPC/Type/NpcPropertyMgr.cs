/*
 * Holds the intermediate additive, proportional and base terms of one property calculation.
 */
namespace XiaWorld
{
    // 计算过程
    public class PropertyExData
    {
        public float addv;
        public float addp;
        public float basev;
        public float basep;
        public float? ow;
    }
}
