/*
 * Builds, pools and recycles GameObjects loaded from Resources, and assembles NPC models from part
 * prefabs before optionally merging them into one skinned mesh. Pooled instances are named
 * "path|ex" and tagged "CacheObject", so Recycle can find the pool they came from. Each pool is a
 * disabled "_subroot" under the shared "_ObjCache" object. The NPC coroutine loads a base rig and
 * swaps each part's renderer for a loaded mesh bound to the base bones. It tints mask textures
 * with the given colours and then calls Combine, which joins the meshes and packs their textures
 * into atlases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XiaWorld;
using System.Linq;
using System;
public class ResourceLoader : UnityEngine.MonoBehaviour
{
    #region 模型实例化缓存
    GameObject cacheroot; //对象缓存存放的地方
    /// <summary>
    /// Maps each "path|ex" key to its pool root; objects parented under an inactive root stay
    /// hidden without being deactivated themselves.
    /// </summary>
    Dictionary<string, GameObject> cacheMap = new Dictionary<string, GameObject>();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the static Destroy below only works while one
    /// loader exists in the scene.
    /// </summary>
    public static ResourceLoader Inst { get; private set; }
    private void Awake()
    {
        Inst = this;
    }
    void Start()
    {
        // Pools hang under this object, and _Recycle_IM does nothing while it is still null, i.e.
        // before Start has run.
        cacheroot = new GameObject("_ObjCache");
    }

    private void OnDestroy()
    {
        Inst = null;
    }


    public void GetHTTPText(string url, Action<string> Callback)
    {
        // Returns at once; Callback runs on a later frame, after the request finishes.
        StartCoroutine(_GetHTTPText(url, Callback));
    }
    IEnumerator _GetHTTPText(string url, Action<string> Callback)
    {

        WWW w = new WWW(url);
        yield return w;
        // The text is passed on whether or not the request succeeded; no error is checked here.
        Callback(w.text);
    }
    public void NewGameObjectAsync(string path, Action<GameObject> Callback = null, string ex = "")
    {
        GameObject root = null;
        // A pooled instance is reused only when its pool holds a child; an existing but empty pool
        // falls through with root set, so it is not created again.
        if (cacheMap.TryGetValue(path+"|"+ex, out root) && root.transform.childCount > 0)
        {
            GameObject obj = root.transform.GetChild(0).gameObject;
            // Unparenting takes the instance out of the inactive pool root, which makes it show
            // again; its previous position is kept.
            obj.transform.SetParent(null);
            if (Callback != null)
            {
                // On a pool hit the callback runs before this method returns, while a miss calls
                // it on a later frame.
                Callback(obj);
            }
            return;
        }
        // Creates the pool up front so that a later Recycle of the new instance finds a root for
        // its key.
        if (root == null)
        {
            root = new GameObject("_subroot");
            root.transform.SetParent(cacheroot.transform);
            cacheMap[path+"|"+ex] = root;
            root.SetActive(false);
        }
        StartCoroutine(_NewGameObjectAsync(path, Callback, ex));
    }

    //管理模型实例化事物
    IEnumerator _NewGameObjectAsync(string path ,Action<GameObject> Callback,string ex="") {

        GameObject root = null;
        cacheMap.TryGetValue(path, out root);

        // The asset is always loaded and instantiated here; this coroutine does not take anything
        // from the pool.
        ResourceRequest load = Resources.LoadAsync(path);
        yield return load;
        GException.G_Assert(load.asset != null, path);
        GameObject obj = Instantiate(load.asset) as GameObject;
        // The name must equal the pool key, because _Recycle_IM uses obj.name to pick the pool;
        // renaming an instance sends it to a different pool.
        obj.name = path+"|"+ex;
        // The tag marks the object as poolable; Recycle destroys untagged objects instead.
        obj.tag = "CacheObject";
        if(Callback!=null)
        {
            Callback(obj);
        }
        yield break;
    }
    // 创建游戏对象实例
    public GameObject NewGameObject(string path, string ex = "")
    {
        return NewGameObject(path, Vector3.zero, Quaternion.identity, ex );
    }
    //检测路径是否正确
    public bool CheckPath(string path)
    {
        // Performs a full synchronous load only to test whether the path resolves.
        return Load(path) != null;
    }
    //创建游戏对象实例
    public GameObject NewGameObject(string path,Vector3 position,Quaternion rotation, string ex = "")
    {
        GameObject root = null;
        // Same pool lookup as the async version, but a reused instance is also moved to the
        // requested position and rotation.
        if (cacheMap.TryGetValue(path + "|" + ex, out root) && root.transform.childCount > 0)
        {
            GameObject obj = root.transform.GetChild(0).gameObject;
            obj.transform.SetParent(null);
            obj.transform.SetPositionAndRotation(position, rotation);
            return obj;
        }
        if (root == null)
        {
            root = new GameObject("_subroot");
            root.transform.SetParent(cacheroot.transform);
            cacheMap[path + "|" + ex] = root;
            root.SetActive(false);
        }
        // Returns null for a path that does not load, after the pool root has already been
        // created.
        var rs = Load(path);
        if (rs == null)
        {
            return null;
        }
        var o = Instantiate(rs, position, rotation) as GameObject;
        // For example, path "A" with ex "" gives the name and key "A|", which matches the pool
        // created above.
        o.name = path + "|" + ex;
        o.tag = "CacheObject";        
        return o;
    }
    //回收对象
    public static void Destroy(GameObject obj,float t = 0)
    {
        if (obj == null) return;
        // Hides UnityEngine.Object.Destroy when called through this class, routing tagged objects
        // back into their pool.
        Inst.Recycle(obj, t);
    }

    public void Recycle(GameObject obj, float t = 0)
    {
        if (obj == null) return;

        // Only objects tagged by NewGameObject are pooled; anything else is destroyed normally
        // after t seconds.
        if (!obj.CompareTag("CacheObject"))
        {
            UnityEngine.Object.Destroy(obj, t);
            return;
        }
        // A delay of zero re-pools immediately; any other value waits t seconds in a coroutine
        // first.
        if (t == 0)
        {
            _Recycle_IM(obj);
        }
        else
        {
            StartCoroutine(_Recycle(obj, t));
        }
    }

    void _Recycle_IM(GameObject obj)
    {
        if (obj == null) return;
        if (cacheroot == null)
            return;
        GameObject root = null;
        // An object whose name has no pool yet gets a new disabled root, so the pool is keyed by
        // whatever name the object carries.
        if (!cacheMap.TryGetValue(obj.name, out root))
        {
            root = new GameObject("_subroot");
            root.transform.SetParent(cacheroot.transform);
            cacheMap[obj.name] = root;
            root.SetActive(false);
        }
        if (obj.transform == null) return;
        if (root != null)
        {
            // Parenting to the inactive root hides the object and makes it the next child
            // NewGameObject hands out for that key.
            obj.transform.SetParent(root.transform);
        }
        if (obj != null)
        {
            obj = null;
        }
    }

    //回收对象
    IEnumerator _Recycle(GameObject obj,float t=0)
    {
        // The object may be destroyed during the wait; _Recycle_IM returns early on a null object.
        yield return new WaitForSeconds(t);
        _Recycle_IM(obj);
        yield break;
    }
    #endregion
    #region 模型资源加载

    public UnityEngine.Object Load(string path)
    {
        // Loads synchronously and returns null when the path does not resolve.
        return Resources.Load(path);
    }
    public void LoadAsync(string path, Action<UnityEngine.Object> Callback)
    {
        StartCoroutine(_LoadAsync(path,Callback));
    }
    IEnumerator _LoadAsync(string path, Action<UnityEngine.Object> Callback)
    {
        ResourceRequest load = Resources.LoadAsync(path);
        yield return load;
        // The callback receives the asset, which is null when the path did not load.
        Callback(load.asset);
    }
    #endregion

    //NPC部位资源(通过文件名分割获得关键数据)
    private string GetName(string n)
    {
        // Returns the text after the last underscore, for example "man001_body" gives "body"; with
        // no underscore, LastIndexOf gives -1, so the whole name is returned.
        return n.Substring(n.LastIndexOf('_') + 1);
    }

    //拼装NPC
    // race 种族 bodytype 体型  id 第几套  colors 染色集合,第1-3个位置分别为Up,Down,body
    public void BuildNpcBodyAsync(string race, XiaWorld.g_emNpcBodyType bodytype, XiaWorld.g_emNpcSex sex, int Up, int Down, int hair, int other, Action<GameObject> CallBack, List<Color[]> colors, List<string> banparts = null, bool combie = true)
    {
        // The enum body type is passed on as an int, which the path formats print with three
        // digits.
        StartCoroutine(BuildBody(race, (int)bodytype, sex, Up, Down, hair, other, CallBack, colors, banparts, combie));
    }
    // 异步拼装
    //  race     种族ID由外部读表传入
    //  bodytype 体型号
    //  sex      性别
    //  Up       上装套ID
    //  Down     下装套ID
    //  hair     毛发套ID
    //  other    配饰
    //  CallBack 返回构建后的模型,由外部处理模型实例化
    //  colors 颜色只包含上装下装裸装部分(不含毛发配饰)颜色。ps:不能有透明颜色,否则失去效果
    //  banparts 禁用部位列表
    IEnumerator BuildBody(string race, int bodytype, XiaWorld.g_emNpcSex sex, int Up, int Down, int hair, int other, Action<GameObject> CallBack, List<Color[]> colors, List<string> banparts = null, bool combie = true)
    {
        // Holds six tint colours: a pair for the upper clothes, one for the lower clothes and one
        // for the body, in that order.
        Color[] Colorss = new Color[6];
        Color[] UpTexColor = new Color[0];
        Color[] UpMaskColor = new Color[0];

        Color[] DownTexColor = new Color[0];
        Color[] DownMaskColor = new Color[0];

        Color[] BodyMaskColor = new Color[0];


        float startTime = Time.realtimeSinceStartup;

        // Base renderers keyed by part name; Dictionary.Add throws if two base renderers share a
        // part suffix.
        Dictionary<string, SkinnedMeshRenderer> mapBaseRenderers = new Dictionary<string, SkinnedMeshRenderer>();
        // Only transforms named "Bip…", "Bone…" or "point eyes" count as bones that parts can be
        // bound to.
        Dictionary<string, Transform> mapBones = new Dictionary<string, Transform>();

        //加载基础模型
        ResourceRequest baseload = Resources.LoadAsync(string.Format("Mod/Npc/{0}/Base", race));
        yield return baseload;
        // The loaded base is instantiated once, and every part below replaces one of its
        // renderers.
        GameObject root = Instantiate(baseload.asset) as GameObject;
        
        foreach (var item in root.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            string name = GetName(item.name); //取部位名
            mapBaseRenderers.Add(name, item);
        }

        foreach (var item in root.GetComponentsInChildren<Transform>())
        {
            if (item.name.StartsWith("Bip") || item.name.StartsWith("Bone") || item.name == "point eyes")
            {
                mapBones.Add(item.name, item);
            }
        }
        // colors must have at least three entries with two colours each, or the indexing below
        // throws.
        Color skincolor = colors[2][0];//body
        Colorss[0] = colors[0][0]; //上装
        Colorss[1] = colors[0][1];

        Colorss[2] = colors[1][0]; //下装
        Colorss[3] = colors[1][1];

        Colorss[4] = colors[2][0];//body
        Colorss[5] = colors[2][1];

        // Fully transparent entries fall back to the body's first colour; for example, an up
        // colour with alpha 0 becomes colors[2][0].
        if (Colorss[0].a == 0) Colorss[0] = skincolor;
        if (Colorss[1].a == 0) Colorss[1] = skincolor;
        if (Colorss[2].a == 0) Colorss[2] = skincolor;
        if (Colorss[3].a == 0) Colorss[3] = skincolor;
        if (Colorss[4].a == 0) Colorss[4] = skincolor;
        if (Colorss[5].a == 0) Colorss[5] = skincolor;

        //加载上装部件

        Material dmat = null;
        // Each part name is loaded from the Up set. For race "R", body type 1, male and Up 3, the
        // prefab is "Mod/Npc/R/Man/Man001_3" and the child is "man001_3_clothes".
        foreach (var name in UpPart)
        {
            //含在禁用部位列表中的则不加载
            if (banparts != null && banparts.Contains(name)) continue;

            // Yielding the nested coroutine waits for each part before the next starts, so dmat
            // from the first part is seen by the rest.
            yield return GetBodyPartAsync(race, bodytype, sex, Up, name, (t) =>
            {
                // Up parts must exist, while the down-part callback below skips a missing part.
                GException.G_Assert( t!=null, race + bodytype + sex + Up + name);
                var body = t.gameObject;
                //找到对应的render更换Mesh
                GameObject part = ChangePart(mapBaseRenderers, mapBones, body, race, bodytype, sex);
                SkinnedMeshRenderer render = part.GetComponent<SkinnedMeshRenderer>();
                // One material is built from the first loaded up part and shared by every up part.
                if (dmat == null)
                {
                    dmat = new Material(render.sharedMaterial);
                    dmat.name = "UpPart";
                    // Only when Up is 0 is the main texture copied into a new texture of at least
                    // 32 by 32 pixels.
                    if (Up == 0)
                    {
                        Texture2D tex = render.sharedMaterial.mainTexture as Texture2D;
                        Texture2D texp = new Texture2D(Mathf.Max(32, tex.width), Mathf.Max(32, tex.height), tex.format, false);
                        Graphics.CopyTexture(tex, texp);
                        texp.Apply();
                        dmat.mainTexture = texp;
                    }
                    Texture2D mask = render.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
                    if (mask != null)
                    {
                        // The tinted mask gets its own texture, so the source mask asset is not
                        // modified.
                        Texture2D maskp = new Texture2D(Mathf.Max(32, mask.width), Mathf.Max(32, mask.height));
                        UpMaskColor = mask.GetPixels();

                        Color A = Colorss[0];
                        Color B = Colorss[1];

                        // Each mask pixel's alpha blends the two colours: alpha 1 gives pure A,
                        // and alpha 0.25 gives 25% A plus 75% B. The stored alpha is then set to
                        // 0.
                        for (int i = 0; i < UpMaskColor.Length; i++)
                        {
                            float a = UpMaskColor[i].a;
                            UpMaskColor[i].r = A.r * a + (1 - a) * B.r;
                            UpMaskColor[i].g = A.g * a + (1 - a) * B.g;
                            UpMaskColor[i].b = A.b * a + (1 - a) * B.b;
                            UpMaskColor[i].a = 0;
                        }
                        maskp.SetPixels(UpMaskColor);
                        maskp.Apply();
                        dmat.SetTexture("_MaskTex", maskp);
                    }
                }

                // Every up part ends up sharing dmat, including parts loaded after it was built.
                render.sharedMaterial = dmat;
            });
        }

        //加载下装部件
        Material umat = null;
        foreach (var name in DownPart)
        {
            //含在禁用部位列表中的则不加载
            if (banparts != null && banparts.Contains(name)) continue;
            yield return GetBodyPartAsync(race, bodytype, sex, Down, name, (t) =>
            {
                // A missing down part is skipped here after GetBodyPartAsync has logged it.
                if (t != null)
                {
                    var body = t.gameObject;
                    //找到对应的render更换Mesh
                    GameObject part = ChangePart(mapBaseRenderers, mapBones, body, race, bodytype, sex);
                    SkinnedMeshRenderer render = part.GetComponent<SkinnedMeshRenderer>();
                    // Unlike the up parts, the down material always gets a copied main texture,
                    // whatever the Down id is.
                    if (umat == null)
                    {
                        umat = new Material(render.sharedMaterial);
                        Texture2D tex = render.sharedMaterial.mainTexture as Texture2D;
                        Texture2D texp = new Texture2D(Mathf.Max(32, tex.width), Mathf.Max(32, tex.height), tex.format, false);
                        Graphics.CopyTexture(tex, texp);
                        texp.Apply();
                        umat.mainTexture = texp;
                        Texture2D mask = render.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
                        if (mask != null)
                        {
                            Texture2D maskp = new Texture2D(Mathf.Max(32, mask.width), Mathf.Max(32, mask.height));
                            DownMaskColor = mask.GetPixels();

                            Color A = Colorss[2];
                            Color B = Colorss[3];

                            for (int i = 0; i < DownMaskColor.Length; i++)
                            {
                                float a = DownMaskColor[i].a;
                                DownMaskColor[i].r = A.r * a + (1 - a) * B.r;
                                DownMaskColor[i].g = A.g * a + (1 - a) * B.g;
                                DownMaskColor[i].b = A.b * a + (1 - a) * B.b;
                                DownMaskColor[i].a = 0;
                            }
                            maskp.SetPixels(DownMaskColor);
                            maskp.Apply();
                            umat.SetTexture("_MaskTex", maskp);
                        }
                    }

                    render.sharedMaterial = umat;
                }
            });
        }

        Material bmat = null;

        //加载身体部件
        ResourceRequest asyn = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}{2:000}_body", race, (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "Man"), bodytype));
        // The body prefab sits at "Mod/Npc/R/Man/Man001_body" for the example above, and its child
        // is "man001_body". The body is skipped if that prefab does not load.
        yield return asyn;
        GameObject obj = asyn.asset as GameObject;
        if (obj != null)
        {
            var body = obj.transform.Find(string.Format("{0}{1:000}_body", (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "man"), bodytype)).gameObject;
            GameObject part = ChangePart(mapBaseRenderers, mapBones, body, race, bodytype, sex);
            SkinnedMeshRenderer render = part.GetComponent<SkinnedMeshRenderer>();
            // bmat is tinted with the body colour pair and reused below for the hands and head.
            bmat = new Material(render.sharedMaterial);
            Texture2D mask = render.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
            if (mask != null)
            {
                Texture2D maskp = new Texture2D(Mathf.Max(32, mask.width), Mathf.Max(32, mask.height));
                BodyMaskColor = mask.GetPixels();

                Color A = Colorss[4];
                Color B = Colorss[5];

                for (int i = 0; i < BodyMaskColor.Length; i++)
                {
                    float a = BodyMaskColor[i].a;
                    BodyMaskColor[i].r = A.r * a + (1 - a) * B.r;
                    BodyMaskColor[i].g = A.g * a + (1 - a) * B.g;
                    BodyMaskColor[i].b = A.b * a + (1 - a) * B.b;
                    BodyMaskColor[i].a = 0;
                }
                maskp.SetPixels(BodyMaskColor);
                maskp.Apply();
                bmat.SetTexture("_MaskTex", maskp);
            }
            render.sharedMaterial = bmat;
        }
        //加载手部
        asyn = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}{2:000}_hand", race, (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "Man"), bodytype));
        // Each hand's mesh is skipped if that side's hand or arm is banned; otherwise it is
        // attached with the body material.
        yield return asyn;
        obj = asyn.asset as GameObject;
        if (banparts == null || (!banparts.Contains("Lhands") && !banparts.Contains("Larms")))
        {
            var body = obj.transform.Find(string.Format("{0}{1:000}_Lhands", (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "man"), bodytype)).gameObject;
            GameObject part = ChangePart(mapBaseRenderers, mapBones, body, race, bodytype, sex);
            SkinnedMeshRenderer render = part.GetComponent<SkinnedMeshRenderer>();
            render.sharedMaterial = bmat;
        }
        if (banparts == null || (!banparts.Contains("Rhands") && !banparts.Contains("Rarms")))
        {
            var body = obj.transform.Find(string.Format("{0}{1:000}_Rhands", (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "man"), bodytype)).gameObject;
            GameObject part = ChangePart(mapBaseRenderers, mapBones, body, race, bodytype, sex);
            SkinnedMeshRenderer render = part.GetComponent<SkinnedMeshRenderer>();
            render.sharedMaterial = bmat;
        }
        //加载头部
        asyn = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}_head", race, (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "Man")));
        // The head prefab has no body-type number in its path ("Man_head"), but the child it looks
        // up does ("man001_head").
        yield return asyn;
        obj = asyn.asset as GameObject;
        var bodypart = obj.transform.Find(string.Format("{0}{1:000}_head", (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "man"), bodytype)).gameObject;
        var bp = ChangePart(mapBaseRenderers, mapBones, bodypart, race, bodytype, sex);
        var brender = bp.GetComponent<SkinnedMeshRenderer>();
        brender.sharedMaterial = bmat;
        // When hair is above zero, bp switches to the hair part, which is placed into the base
        // renderer named "hair" rather than a name parsed from the object.
        if (hair > 0)
        {
            //加载发型
            asyn = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}_hair", race, (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "Man")));
            yield return asyn;
            obj = asyn.asset as GameObject;
            // For example, hair 2 looks for "man_hair002".
            bodypart = obj.transform.Find(string.Format("{0}_hair{1:000}", (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "man"), hair)).gameObject;
            bp = ChangePart(mapBaseRenderers, mapBones, bodypart, race, bodytype, sex, "hair");
        }
        brender = bp.GetComponent<SkinnedMeshRenderer>();
        Material hmat = null;
        // hmat copies the material of whichever part was placed last: the hair, or the head when
        // hair is 0.
        hmat = new Material(brender.sharedMaterial);
        Texture2D bmask = brender.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
        if (bmask != null)
        {
            hmat.SetTexture("_MaskTex", bmask);
        }
        brender.sharedMaterial = hmat;


        // Ornaments are only loaded for males with other above zero; the child name uses two
        // digits, so other 3 gives "man_zhuangshi03".
        if (other >0 && sex == XiaWorld.g_emNpcSex.Male)
        {
            //加载首饰
            asyn = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}_zhuangshi", race, (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "Man")));
            yield return asyn;
            obj = asyn.asset as GameObject;
            bodypart = obj.transform.Find(string.Format("{0}_zhuangshi{1:00}", (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "man"), other)).gameObject;
            bp = ChangePart(mapBaseRenderers, mapBones, bodypart, race, bodytype, sex, "zhuangshi");
            brender = bp.GetComponent<SkinnedMeshRenderer>();
            brender.sharedMaterial = hmat;
        }

        KLog.Dbg(TFMgr.Get("拼装耗时 : ") + (Time.realtimeSinceStartup - startTime) * 1000 + " ms");
        // After combining, the per-part materials are destroyed; the merged renderer keeps its own
        // copy of the first material and newly packed textures.
        if (combie)
        {
            Combine(root.transform);
            UnityEngine.Object.Destroy(umat);
            UnityEngine.Object.Destroy(dmat);
            UnityEngine.Object.Destroy(bmat);
            UnityEngine.Object.Destroy(hmat);
        }
        // The callback gets the assembled root; when combie is false, the separate part renderers
        // are left in place.
        CallBack(root);
    }
    //更换部位渲染器(将旧渲染器更换成新的Mesh)
    GameObject ChangePart(Dictionary<string, SkinnedMeshRenderer> renders, Dictionary<string, Transform> bones, GameObject part, string race, int bodytype, XiaWorld.g_emNpcSex sex, string name = null)
    {
        // The base renderer is found by the part's name suffix, or by name when given. A base with
        // no matching part throws KeyNotFoundException.
        var rd = renders[name == null ? GetName(part.name) : name];
        GameObject obj = GameObject.Instantiate<GameObject>(part);
        obj.transform.SetParent(rd.transform.parent);
        // The copy takes the base renderer's parent, position and rotation, so it sits where the
        // replaced part sat.
        obj.transform.SetPositionAndRotation(rd.transform.position, rd.transform.rotation);
        obj.gameObject.SetActive(true);
        SkinnedMeshRenderer render = obj.GetComponent<SkinnedMeshRenderer>();

        // Each bone of the new mesh is looked up by name in the base skeleton, so the part
        // animates with the base rig rather than its own prefab's bones.
        List<Transform> boneList = new List<Transform>();
        foreach (var item in render.bones)
        {
            if (bones.ContainsKey(item.name))
            {
                boneList.Add(bones[item.name]);
            }
        }
        render.bones = boneList.ToArray();
        render.rootBone = rd.rootBone;
        // Destroys the old renderer now rather than at frame end, so Combine's child scan in the
        // same frame does not pick it up.
        DestroyImmediate(rd.gameObject);
        return obj;
    }



    //获得身体部位
    Transform GetBodyPart(string race, int bodytype, XiaWorld.g_emNpcSex sex, int id, string part)
    {
        GameObject obj = Resources.Load(string.Format("Mod/Npc/{0}/{1}/{1}{2:000}_{3}", race, (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "Man"), bodytype, id)) as GameObject;
        // Synchronous counterpart of GetBodyPartAsync, using the same prefab and child naming.
        return obj.transform.Find(string.Format("{0}{1:000}_{2}_{3}", (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "man"), bodytype, id, part));
    }

    //异步获取身体部位
    IEnumerator GetBodyPartAsync(string race, int bodytype, XiaWorld.g_emNpcSex sex, int id, string part, Action<Transform> CallBack)
    {
        ResourceRequest la = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}{2:000}_{3}", race, (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "Man"), bodytype, id));
        yield return la;
        GameObject obj = la.asset as GameObject;
        // Returns null and logs the request when the prefab has no child for that part; the
        // callback still runs with null.
        var rd = obj.transform.Find(string.Format("{0}{1:000}_{2}_{3}", (sex == XiaWorld.g_emNpcSex.Female ? "lady" : "man"), bodytype, id, part));
        if (rd == null)
        {
            KLog.Err(string.Format("race:{0} body:{1} sex:{2} id:{3} part:{4}", race, bodytype, sex, id, part));
        }
        CallBack(rd);
        yield break;
    }

    //合并Mesh
    public void Combine(Transform root, Transform[] transforms, bool mask=false)
    {
        // Only enabled, active renderers with a material are merged; each one is deactivated once
        // it has been read.
        float startTime = Time.realtimeSinceStartup;
        List<CombineInstance> combineInstances = new List<CombineInstance>();
        Material material = null;

        List<Transform> bones = new List<Transform>();

        List<Texture2D> texs = new List<Texture2D>();
        List<Texture2D> masks = new List<Texture2D>();
        int width = 0, height = 0;
        int UVlen = 0;
        List<Vector2[]> OLDUV = new List<Vector2[]>();
        foreach (var item in root.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            if (!item.enabled || !item.gameObject.activeSelf || item.sharedMaterial == null) continue;
            if (material == null)
            {
                // The merged renderer uses a copy of the first qualifying renderer's material.
                material = GameObject.Instantiate(item.sharedMaterial);
            }

            // Each submesh becomes its own combine entry so that none is lost.
            for (int sub = 0; sub < item.sharedMesh.subMeshCount; sub++)
            {
                CombineInstance ci = new CombineInstance()
                {
                    mesh = item.sharedMesh,
                    subMeshIndex = sub
                };
                combineInstances.Add(ci);
            }

            // UV sets are stored in renderer order, and rects[i] from the atlas is paired with
            // OLDUV[i] below, which holds while every combined renderer adds a texture.
            OLDUV.Add(item.sharedMesh.uv);
            UVlen += item.sharedMesh.uv.Length;
            if (item.material.mainTexture != null)
            {
                Renderer sr = item.GetComponent<Renderer>();
                texs.Add(sr.sharedMaterial.mainTexture as Texture2D);
                Texture2D mask0 = sr.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
                masks.Add(mask0);
                // Widths and heights are summed as a size bound for the atlas. For example, two
                // 512-pixel textures give 1024.
                width += sr.sharedMaterial.mainTexture.width;
                height += sr.sharedMaterial.mainTexture.height;
            }

            foreach (var tfitem in item.bones)
            {
                foreach (var tfitem2 in transforms)
                {
                    // Bones are matched by name against the supplied transforms, taking the first
                    // transform with that name.
                    if (tfitem2.name == tfitem.name) { bones.Add(tfitem2); break; }
                }
            }
            item.gameObject.SetActive(false);
        }

        SkinnedMeshRenderer render = root.gameObject.GetComponent<SkinnedMeshRenderer>();
        if (!render) render = root.gameObject.AddComponent<SkinnedMeshRenderer>();
        render.sharedMesh = new Mesh();
        // mergeSubMeshes true yields one submesh for the single material. useMatrices false keeps
        // vertices in each mesh's own space.
        render.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, false);
        render.bones = bones.ToArray();
        render.material = material;
        //合并纹理
        Texture2D tex = new Texture2D(get2Pow(width), get2Pow(height));
        // PackTextures returns one rectangle per input in 0–1 UV space.
        var rects = tex.PackTextures(texs.ToArray(), 0);

        Vector2[] newUV = new Vector2[UVlen];

        Texture2D tex2 = new Texture2D(tex.width, tex.height);
        // The masks are packed in the same order into a second atlas, and the mesh UVs computed
        // from the main atlas's rects are used for it too.
        tex2.PackTextures(masks.ToArray(), 0);

        int uvi = 0;
        for (int i = 0; i < OLDUV.Count; i++)
        {
            foreach (var item in OLDUV[i])
            {
                // Old UVs are squeezed into the texture's rectangle. For example, xMin 0.5, xMax 1
                // and u 0.2 give 0.6.
                newUV[uvi].x = Mathf.Lerp(rects[i].xMin, rects[i].xMax, item.x);
                newUV[uvi].y = Mathf.Lerp(rects[i].yMin, rects[i].yMax, item.y);
                uvi++;
            }
        }

        render.material.mainTexture = tex;

        render.material.SetTexture("_MaskTex", tex2);
        render.sharedMesh.uv = newUV;
    }
    //合并Mesh
    public void Combine(Transform root)
    {
        
        // All transforms under root, the root included, are used for bone lookup.
        Transform[] trans = root.GetComponentsInChildren<Transform>();
        Combine(root, trans);
    }

    /// <summary>
    /// 获得2的指数次幂
    /// </summary>
    public int get2Pow(int into)
    {
        // Doubles at most ten times, returning the first power of two greater than the input,
        // capped at 1024. For example, 300 gives 512, 512 gives 1024, and 2000 still gives 1024.
        int num = 1;
        for (int i = 0; i < 10; i++)
        {
            num *= 2;
            if (num > into) break;
        }
        return num;
    }
    //身体部位
    List<string> UpPart = new List<string>()
    {
        "clothes","Larms","Rarms"
    };

    /// <summary>
    /// Down parts are loaded in this order from the Down set. Any of them can be skipped through
    /// banparts.
    /// </summary>
    List<string> DownPart = new List<string>()
    {
        "Lfoot1","Lfoot2","Rfoot1","Rfoot2","Llegs","Rlegs","trousers"
    };
}
