/*
 * Wealth levels 0–4 from Poorest to Richest; Well is an alias of Rich.
 */
namespace XiaWorld
{
public enum g_emNpcRichLable
{
    Poorest = 0,
    Poor,
    Normal,
    Rich,
    Richest,
    Well = Rich,
}
}
