using XiaWorld;


namespace XiaWorld
{
    namespace Fight
    {
        public enum g_emFightCamp
        {
            None = 0,
            Player = 1,  //玩家
            Friend = 2,  //友方
            Enemy = 3,  //敌方
        }

        //skill kind
        public enum g_emFightSkillKind
        {
            None = 0,
            Damage = 1,
            Health = 2,
            Fabao = 3,
            Skill = 4,
            Sheild = 5,
            Count = 6,
        }

        //skill target type
        public enum g_emFightSkillTargetType
        {
            Target = 0, //敌方目标
            Self = 1, //自身
            Thing = 2, //物品
            AutoThing = 3, //自动物体，临时类型
            Point = 4, //指定坐标
            Area = 5, //区域
            AllNpc = 6, //所有NPC
        }

        public enum g_emSkillShape
        {

            None = 0,
            Missile = 1,
            Single = 2,
            Aoe = 3,
            Link = 4,
        }

        //commonly used property of fabao
        public enum g_emFaBaoP
        {
            None = 0,
            AttackPower = 1,
            LingRecover = 2,
            MaxLing = 3,
            FlySpeed = 4,
            RotSpeed = 5,
            KnockBackAddition = 6,
            KnockBackResistance = 7,
            Scale = 8,
            TailLenght = 9,
            AttackRate = 10,

            _FightFabaoEnd = 11, //战斗法宝的属性

            MoveSpeed = 12,
            _FlyFabaoEnd = 13, //飞行法宝属性
            持久度 = AttackRate, //攻击间隔(越小越好)

        }

        public enum g_emFightBodyType
        {
            None = 0,
            Npc = 1,
            Building = 2,
        }

        public enum g_emFaBaoState
        {
            None = 0,
            Idle = 1, //空闲
            WaitAtk = 2, //准备去攻击目标
            Atk = 3,
            KnockBack = 4, //被击飞
            Move2Center = 5,
            Back = 6,
        }

        public enum g_emFaBaoTargetType
        {
            None = 0,
            FightBody = 1,
            FaBao = 2,
        }

        //castcenter type when apply damage
        public enum g_emCastCenter
        {
            Caster = 0, //which are base center on caster, such as cone missile ,circle aoe
            Target = 1, //which is base center on target, such as chaos...
        }
        public enum g_emFightSkillTargetTeam
        {
            None = 0,
            Enemy = 1,//选中的目标队
            Friendly = 2//跟自己相同队伍的
        }

        public enum g_emFaBaoMode
        {
            None = 0,
            Jie = 1, //阵眼
            Practice = 2, //自动攻击
            Zhen = 3,
        }

        public enum g_emEnemyType
        {
            None = 0,
            Attacker = 1, //敌方直接发出攻击的
            Joiner = 2, //攻击者的参与者
        }

        public enum g_emMissileShape
        {
            Point = 0,
            Line = 1,
            Circle = 2,
        }

        public enum g_emMissileShootMode
        {
            Order = 0,
            Random = 1,
        }
    }
}
