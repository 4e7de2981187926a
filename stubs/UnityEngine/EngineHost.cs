// Stand-in for Unity's engine (the player loop and scene): the host-facing class through which a host
// registers level builders, sets device facts and key states, and runs frames. It also keeps the scene's
// registries (objects, scripts, coroutines) and runs the lifecycle. Not Unity API.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static int DeviceMaxFrameRate;
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static string DeviceModel = "Generic Android";
        public static int SystemMemorySize = 2048;
        public static DeviceType DeviceType = DeviceType.Handheld;
        public static string PersistentDataPath = "./data";
        public static int ScreenWidth = 1280, ScreenHeight = 720;

        const int MAX_FIXED_STEPS = 10;
        static readonly Dictionary<int, Action> s_levels = new Dictionary<int, Action>();
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_frame = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_toDestroy = new List<Object>();
        internal static int s_pendingLevel = -1;
        static int s_deadObjects, s_deadScripts;
        static float s_fixedTime;

        public static bool QuitRequested { get; internal set; }

        /// <summary>Seconds of scaled game time so far (Time.time).</summary>
        public static float Time { get { return (float)UnityEngine.Time.s_time; } }

        /// <summary>Live scene objects (roots and children; prefab assets are not in the scene).</summary>
        public static IEnumerable<GameObject> SceneObjects
        {
            get { return s_objects.FindAll(go => !go.m_destroyed); }
        }

        public static void RegisterLevel(int index, Action build) { s_levels[index] = build; }

        /// <summary>Now: destroys every scene object, then runs the builder registered for the level.</summary>
        public static void LoadLevel(int index)
        {
            Action build;
            if (!s_levels.TryGetValue(index, out build))
                throw new ArgumentException("Level " + index + " couldn't be loaded: no builder registered for it.");
            ClearScene();
            build();
        }

        /// <summary>The key states Input reads; a key that went down since the last frame is GetKeyDown in the next.</summary>
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

        /// <summary>One frame: time, coroutines, Start, fixed physics steps, Update, LateUpdate, camera messages,
        /// end-of-frame destroys, then a level load asked for with Application.LoadLevel.</summary>
        public static void Step()
        {
            Input.BeginFrame();
            UnityEngine.Time.BeginFrame();
            int n = s_coroutines.Count;
            // Coroutines resume at the start of the frame, before Start and FixedUpdate, unlike
            // Unity, which resumes yield-null coroutines after Update. The count is taken first,
            // so coroutines started during this pass wait for the next frame.
            for (int i = 0; i < n; i++) s_coroutines[i].Resume();
            s_coroutines.RemoveAll(c => c.m_done);
            RunStarts();
            float fixedStep = UnityEngine.Time.fixedDeltaTime;
            s_fixedTime += UnityEngine.Time.deltaTime;
            for (int steps = 0; fixedStep > 0f && s_fixedTime >= fixedStep; steps++)
            {
                // No more than ten fixed steps run in a frame, and any time still owed is then
                // dropped, where Unity bounds this with Time.maximumDeltaTime. Example: with
                // fixedStep 0.02 and 0.5 s owed, ten steps run and the remaining 0.3 s is
                // discarded.
                if (steps == MAX_FIXED_STEPS) { s_fixedTime = 0f; break; }
                s_fixedTime -= fixedStep;
                CallScripts(Messages.FIXED_UPDATE);
                PhysicsWorld.Step(fixedStep);
            }
            CallScripts(Messages.UPDATE);
            CallScripts(Messages.LATE_UPDATE);
            // Nothing is drawn. Each active, enabled camera, lowest depth first, only sends
            // OnPreRender and then OnRenderImage to its scripts. OnRenderImage gets a texture kept
            // per camera and rebuilt when the pixel size changes, with null as destination.
            Render();
            // Queued destroys run after the camera messages, while Unity runs them before
            // rendering. The loop repeats, so objects destroyed from OnDestroy or OnDisable also
            // go in this frame.
            while (s_toDestroy.Count > 0)
            {
                Object[] batch = s_toDestroy.ToArray();
                s_toDestroy.Clear();
                foreach (Object o in batch) if (!o.m_destroyed) o.DestroyNow();
            }
            if (s_pendingLevel >= 0)
            {
                int level = s_pendingLevel;
                s_pendingLevel = -1;
                if (s_levels.ContainsKey(level)) LoadLevel(level);
                else Debug.LogError("Level " + level + " couldn't be loaded: no builder registered for it.");
            }
            Compact();
        }

        static void RunStarts()
        {
            // Scripts added by a Start get theirs in the same pass.
            for (int i = 0; i < s_frame.Count; i++)
            {
                MonoBehaviour mb = s_frame[i];
                if (mb.m_started || mb.m_destroyed || !mb.m_awoken || !mb.m_Enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.m_started = true;
                Messages.Send(mb, Messages.START);
            }
        }

        static void CallScripts(int message)
        {
            int n = s_frame.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour mb = s_frame[i];
                if (mb.m_destroyed || !mb.m_started || !mb.m_Enabled || !mb.m_messages.Has(message)) continue;
                if (mb.gameObject.activeInHierarchy) Messages.Send(mb, message);
            }
        }

        static void Render()
        {
            var cameras = Camera.s_cameras.FindAll(c => !c.m_destroyed && c.m_Enabled && c.gameObject.activeInHierarchy);
            foreach (Camera cam in cameras.OrderBy(c => c.depth))
            {
                if (cam.m_destroyed || !cam.m_Enabled) continue;
                Component[] parts = cam.gameObject.m_components.ToArray();
                foreach (Component c in parts)
                    if (Renders(c, Messages.ON_PRE_RENDER)) Messages.Send(c, Messages.ON_PRE_RENDER);
                foreach (Component c in parts)
                {
                    if (!Renders(c, Messages.ON_RENDER_IMAGE)) continue;
                    if (cam.m_frameSource == null || cam.m_frameSource.width != cam.pixelWidth || cam.m_frameSource.height != cam.pixelHeight)
                        cam.m_frameSource = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 24) { name = "CameraTarget" };
                    Messages.Send(c, Messages.ON_RENDER_IMAGE, cam.m_frameSource, null);
                }
            }
        }

        static bool Renders(Component c, int message)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_destroyed || !mb.m_Enabled) return false;
            Messages table = mb.m_messages ?? (mb.m_messages = Messages.For(mb.GetType()));
            return table.Has(message) && (mb.m_started || !table.Has(Messages.START));
        }

        static void Compact()
        {
            if (s_deadObjects > 256 && s_deadObjects * 2 > s_objects.Count)
            {
                s_objects.RemoveAll(go => go.m_destroyed);
                s_deadObjects = 0;
            }
            if (s_deadScripts > 0)
            {
                s_frame.RemoveAll(mb => mb.m_destroyed);
                Camera.s_cameras.RemoveAll(c => c.m_destroyed);
                s_deadScripts = 0;
            }
        }

        static void ClearScene()
        {
            s_toDestroy.Clear();
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null) go.DestroyNow();
            s_objects.RemoveAll(go => go.m_destroyed);
            s_frame.RemoveAll(mb => mb.m_destroyed);
            Camera.s_cameras.RemoveAll(c => c.m_destroyed);
            s_coroutines.Clear();
            PhysicsWorld.Clear();
            s_deadObjects = s_deadScripts = 0;
            s_fixedTime = 0f;
        }

        // ---- registries and lifecycle, used by the engine stand-in's classes ----

        internal static void AddObject(GameObject go) { s_objects.Add(go); }

        internal static void RemoveObject(GameObject go) { s_deadObjects++; }

        internal static void QueueDestroy(Object obj)
        {
            if (obj.IsAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            s_toDestroy.Add(obj);
        }

        internal static void RegisterComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.m_messages = Messages.For(c.GetType());
                if (mb.m_messages.NeedsFrame) s_frame.Add(mb);
            }
            else if (c is Collider || c is Rigidbody) PhysicsWorld.Add(c);
            else if (c is Camera) Camera.s_cameras.Add((Camera)c);
        }

        internal static void UnregisterComponent(Component c)
        {
            if (c is Collider || c is Rigidbody) PhysicsWorld.Removed();
            else s_deadScripts++;
        }

        /// <summary>A copied hierarchy enters the scene: registered, then Awake/OnEnable where active.</summary>
        internal static void AddHierarchy(GameObject root)
        {
            Register(root.transform);
            if (root.activeInHierarchy) Activate(root, true);
        }

        static void Register(Transform t)
        {
            AddObject(t.m_gameObject);
            foreach (Component c in t.m_gameObject.m_components) RegisterComponent(c);
            for (int i = 0; i < t.childCount; i++) Register(t.GetChild(i));
        }

        /// <summary>Awake once (while active), then OnEnable when enabled.</summary>
        internal static void Awaken(Component c)
        {
            if (c.m_awoken || c.m_destroyed) return;
            c.m_awoken = true;
            Messages.Send(c, Messages.AWAKE);
            Behaviour b = c as Behaviour;
            if (b != null && b.m_Enabled && !c.m_destroyed && c.gameObject.activeInHierarchy) Messages.Send(c, Messages.ON_ENABLE);
        }

        /// <summary>An object's activeInHierarchy changed: Awake/OnEnable or OnDisable down its active subtree.</summary>
        internal static void ActivationChanged(GameObject go, bool active) { Activate(go, active); }

        static void Activate(GameObject go, bool active)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                Behaviour b = c as Behaviour;
                if (active)
                {
                    if (!c.m_awoken) Awaken(c);
                    else if (b != null && b.m_Enabled) Messages.Send(c, Messages.ON_ENABLE);
                }
                else if (c.m_awoken && b != null && b.m_Enabled) Messages.Send(c, Messages.ON_DISABLE);
            }
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                GameObject child = t.GetChild(i).m_gameObject;
                if (child.m_activeSelf && !child.m_destroyed) Activate(child, active);
            }
        }
    }
}
