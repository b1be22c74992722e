namespace XiaWorld
{ 
public enum g_emNpcCarryKind
{
    None = 0, 
    Thing, //搬运物品  
    Npc, //搬运NPC (如果发生反抗视为逃跑，逃跑需要在遭遇结束是判断 ， 简单地说就是反抗杀死俘捉者逃跑)
    Water, //搬运水袋
    Explore, //被详细策划

    BodyPuppet,  //被侍者搬走
}
}
