/*
 * Every ten seconds of accumulated time, reads the temperature at the NPC's cell and compares it
 * with the NPC's tolerance and comfort properties. Past tolerance it deals small random flesh
 * damage; past comfort it adds a cold or hot mood. The two checks run independently, so one
 * reading can cause both.
 */
namespace XiaWorld
{
    /// <summary>
    /// Npc对环境冷热的感受: 超出舒适温度心情变差, 超出耐受温度会冻伤/中暑
    /// </summary>
    public class NpcFeeling
    {
        private const float CHECK_TIME = 10f;

        private Npc me;
        private float time;

        public NpcFeeling(Npc npc)
        {
            me = npc;
        }

        public void Step(float dt)
        {
            time += dt;
            if (time < CHECK_TIME)
                return;
            // The timer resets before the skip checks, and any overshoot is dropped: with dt 3,
            // time reaches 12 and restarts at 0, not 2.
            time = 0f;
            if (me.IsDeath || me.IsPuppet || me.map == null || me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED))
                return;
            float t = me.map.GetTemperature(me.Key);
            if (t < me.GetProperty("ToleranceTMin"))
            {
                me.PropertyMgr.BodyData.RandomDamage(0.05f, "Frostbite", g_emBodyPartKind.Flesh);
            }
            else if (t > me.GetProperty("ToleranceTMax"))
            {
                me.PropertyMgr.BodyData.RandomDamage(0.05f, "Heatstroke", g_emBodyPartKind.Flesh);
            }
            if (t < me.GetProperty("ComfyTMin"))
            {
                me.AddMood("Feeling_Cold", string.Empty);
            }
            else if (t > me.GetProperty("ComfyTMax"))
            {
                me.AddMood("Feeling_Hot", string.Empty);
            }
        }
    }
}
