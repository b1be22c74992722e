/*
 * Keeps one NPC's scene object in step with it. Init names the object and makes sure it has a
 * fog-of-war unit, a disabled camera and a RotHandle child. The fog unit is active only for player
 * NPCs, and Init then shows the object. The other methods mostly record the requested state in
 * public fields, and Render applies pending refreshes and advances the timers. Facing goes through
 * SetAngle, which stores the angle and turns RotHandle about z.
 */
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// Npc在场景中的表现: 位置,朝向,动作,手持物,护盾,飞行,说话; 记下设置给它的状态
    /// </summary>
    public class NpcView : MonoBehaviour
    {
        public Npc npc;
        public FoW.FogOfWarUnit fogunit;
        public Camera ViewCamera;
        public Transform RotHandle;

        public Vector3 targetdir;               // 面朝的点
        public float Angle;                     // 朝向角度
        public bool needUpdateMod;              // 外形需要刷新
        public string CurAnimation;
        public float AnimationTime;
        public bool AniPaused;
        public bool IsFlying;
        public bool IsCorpse;
        public bool ShieldOpen;
        public int ShieldHitCount;
        public float TalkTime;
        public bool TalkStory;
        public string LastAudio;
        public ThingDef ItemInHand;
        public bool ShowWeapon;
        public g_emEquipType WeaponCell;
        public string WeaponItem;
        public bool WeaponNormal;
        public Npc CarryNpc;

        public Vector3 Pos
        {
            get { return transform.position; }
        }

        // 受击/特效的位置: 身体中部
        public Vector3 SpinePos
        {
            // Half the object's height above its position, so it follows the age scale; e.g. scale
            // 0.8 puts it 0.4 up.
            get { return Pos + new Vector3(0f, 0.5f * transform.localScale.y, 0f); }
        }

        public void Init(Npc n)
        {
            npc = n;
            gameObject.name = "Npc_" + n.ID;
            // Existing components and children are reused, so Init can run again on the same
            // object without adding duplicates.
            fogunit = gameObject.GetComponent<FoW.FogOfWarUnit>();
            if (fogunit == null)
                fogunit = gameObject.AddComponent<FoW.FogOfWarUnit>();
            fogunit.enabled = n.IsPlayerThing;
            ViewCamera = gameObject.GetComponent<Camera>();
            if (ViewCamera == null)
                ViewCamera = gameObject.AddComponent<Camera>();
            ViewCamera.enabled = false;
            if (RotHandle == null)
            {
                RotHandle = transform.Find("RotHandle");
                if (RotHandle == null)
                {
                    RotHandle = new GameObject("RotHandle").transform;
                    RotHandle.SetParent(transform, false);
                }
            }
            gameObject.SetActive(true);
            UpdateData();
        }

        /// <summary>
        /// 按Npc的当前状态刷新外形
        /// </summary>
        public void UpdateData()
        {
            // The flag clears even when npc is null, so a pending refresh is dropped.
            needUpdateMod = false;
            if (npc == null)
                return;
            float s = npc.AgeScale;
            transform.localScale = new Vector3(s, s, s);
            IsFlying = npc.IsFlying;
            IsCorpse = npc.IsCorpse;
        }

        public void SetPostion(Vector3 pos)
        {
            transform.position = pos;
        }

        public void Face2Pos(Vector3 pos, bool immediately = false)
        {
            targetdir = pos;
            Vector3 d = pos - Pos;
            // A target at the same x and y leaves the angle unchanged, though targetdir is still
            // stored; z is ignored.
            if (d.x == 0f && d.y == 0f)
                return;
            // Degrees counterclockwise from +x: a target straight above gives 90, one straight
            // left gives 180.
            SetAngle((float)(System.Math.Atan2(d.y, d.x) * 180.0 / System.Math.PI));
        }

        public void Face2Pos(float ang)
        {
            double r = ang * System.Math.PI / 180.0;
            // Stores a point one unit away in that direction so targetdir matches the angle; e.g.
            // 90 gives Pos plus (0, 1, 0).
            targetdir = Pos + new Vector3((float)System.Math.Cos(r), (float)System.Math.Sin(r), 0f);
            SetAngle(ang);
        }

        private void SetAngle(float ang)
        {
            Angle = ang;
            if (RotHandle != null)
                RotHandle.localRotation = Quaternion.Euler(0f, 0f, ang);
        }

        public void PlayAnimation(string name, float time = 0f)
        {
            CurAnimation = name;
            // time sets where the animation starts; Render adds dt to it unless the animation is
            // paused.
            AnimationTime = time;
            AniPaused = false;
        }

        public void PauseAni()
        {
            AniPaused = true;
        }

        public void ContinueAni()
        {
            AniPaused = false;
        }

        public void EnterFly()
        {
            IsFlying = true;
        }

        public void LeaveFly()
        {
            IsFlying = false;
        }

        public void ChangeItemInHand(ThingDef def)
        {
            ItemInHand = def;
        }

        public void HandWeapon(bool show, g_emEquipType cell = g_emEquipType.None, string item = null, bool normal = false)
        {
            ShowWeapon = show;
            WeaponCell = cell;
            WeaponItem = item;
            WeaponNormal = normal;
        }

        public void OpenShield()
        {
            ShieldOpen = true;
        }

        public void CloseShield()
        {
            ShieldOpen = false;
        }

        public void ShieldHit()
        {
            if (ShieldOpen)
                ShieldHitCount++;
        }

        public void AddTalk(bool story)
        {
            TalkStory = story;
            // A new talk restarts the full 3 seconds, which Render counts down.
            TalkTime = 3f;
        }

        public void PlayAudio(string sound)
        {
            LastAudio = sound;
        }

        public void OnPickUpNpc(Npc him, bool putdown)
        {
            // Putting down clears the carried NPC no matter which one is passed.
            CarryNpc = putdown ? null : him;
        }

        public void OnChangeToCorpse()
        {
            IsCorpse = true;
            CloseShield();
            // The look is refreshed on the next Render, through UpdateData.
            needUpdateMod = true;
        }

        /// <summary>
        /// 离开地面: 不再显示
        /// </summary>
        public void PickUp()
        {
            CarryNpc = null;
            // Hidden, not destroyed; SetVisable(true) or Init shows it again.
            gameObject.SetActive(false);
        }

        public void SetVisable(bool v)
        {
            gameObject.SetActive(v);
        }

        public void Render(float dt)
        {
            // A pending refresh is applied first. Then the animation clock advances and talk time
            // counts down to no less than 0; e.g. TalkTime 0.5 with dt 1 becomes 0.
            if (needUpdateMod)
                UpdateData();
            if (!AniPaused)
                AnimationTime += dt;
            if (TalkTime > 0f)
                TalkTime = Mathf.Max(0f, TalkTime - dt);
        }
    }
}
