/*
 * Keeps reusable instances of the prefabs listed in the inspector, keyed by ObjectType and,
 * through each prefab's name, by string. PreloadObjects runs a coroutine that instantiates every
 * entry's copies active, pausing between entries, then calls Return on each through PreparePool
 * and clears IsLoading. GetObject and GetGameObject hand out the first inactive instance. When
 * none is free they load one more inactive copy and retry, and callers give objects back by
 * deactivating them through the return methods.
 */
using System.Collections;
using System.Collections.Generic;
using MatchThree.Behaviours;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    [SerializeField]
    public enum ObjectType { 
        INPUT_CELL,
        CELL_BG_LIGHT,
        CELL_BG_DARK,
        CELL_FRAME_RIGHT,
        CELL_FRAME_LEFT,
        CELL_FRAME_TOP,
        CELL_FRAME_BOT,
        FROZEN,
        BLOCKED,
        EMPTY,
        VERTICAL_MATCH_TRAIL,
        HORIZONTAL_MATCH_TRAIL,
        BOMB_MATCH_TRAIL,
        CELL_TYPE_MATCH_TRAIL,
        DEFAULT_NOTE, GREEN_NOTE, RED_NOTE, BLUE_NOTE, VIOLET_NOTE, YELLOW_NOTE, ORANGE_NOTE,
        FLOATING_TEXT, CELL_SPAWNER,
        COLORED,
        RACCOON, PENGUIN,
        BOSS_DESTROY_SPELL_EFFECT,
        BOSS_FREEZE_SPELL_EFFECT,
        CELL_FRAME_GRASS, CELL_FRAME_GROUND, CELL_FRAME_OUTLINE, CELL_FRAME,
        POWER_UP_PARTICLE
    }

    [SerializeField] private PoolableInfo[] poolableInfo;

    [System.Serializable]
    public struct PoolableInfo
    {
        public GameObject prefab;
        public ObjectType type;
        public int copiesCount;
    }

    /// <summary>
    /// Awake assigns this only when it is empty, so the first ObjectPool to wake stays the
    /// instance.
    /// </summary>
    private static ObjectPool instance;
    public static ObjectPool Instance { 
        get { return instance; }
        private set { instance = value; }
    }

    private bool isLoading;
    public bool IsLoading => isLoading;
    /// <summary>
    /// Parking position for objects that are loaded, or returned through ReturnGameObject.
    /// </summary>
    private Vector2 farGalaxy = new Vector2(999, 999f);
    private Dictionary<string, ObjectType> stringToObjectTypeMap = new Dictionary<string, ObjectType>();
    private Dictionary<ObjectType, List<Poolable>> pooledObjects = new Dictionary<ObjectType, List<Poolable>>();
    private WaitForSeconds preloadDelay = new WaitForSeconds(0.1f);

    protected virtual void Awake() {
        if (null == Instance) {
            Instance = GetComponent<ObjectPool>();
        }
    }
    
    private PoolableInfo GetInfoForType(ObjectType type) {
        foreach (var info in poolableInfo) {
            if (info.type.Equals(type)) {
                return info;
            }
        }
        // A type missing from poolableInfo yields a default entry whose null prefab makes Load
        // throw.
        return new PoolableInfo();
    }

    public void PreloadObjects() {
        StartCoroutine(PreloadCells());
    }

    private IEnumerator PreloadCells() {
        isLoading = true;
        // Clearing first makes a repeated preload replace the pools instead of adding to them,
        // while the name map is kept.
        pooledObjects.Clear();
        foreach (var info in poolableInfo) {
            Preload(info);
            // One 0.1 s wait follows each entry, so ten entries take at least a second.
            yield return preloadDelay;
        }
        PreparePool();
        isLoading = false;
    }

    public Vector2 GetCellSize() {
        // Takes a pooled INPUT_CELL without activating it, only to read its collider size, so that
        // prefab must carry a BoxCollider2D.
        return (GetObject(ObjectType.INPUT_CELL) as MonoBehaviour).GetComponent<BoxCollider2D>().size;
    }

    private void Load(PoolableInfo info, bool activate = false, int countOverride = 0) {
        List<Poolable> objectsForType = new List<Poolable>();
        GameObject prefab = info.prefab;
        // The first type registered for a prefab name wins, and later entries sharing the name are
        // not mapped.
        if (!stringToObjectTypeMap.ContainsKey(info.prefab.name)) {
            stringToObjectTypeMap.Add(info.prefab.name, info.type);
        }
        // Zero means the inspector count: Preload passes 0 to create copiesCount copies, while a
        // miss in GetObject passes 1.
        int copiesCount = countOverride == 0 ? info.copiesCount : countOverride;
        for (int i = 0; i < copiesCount; i++) {
            GameObject go = Instantiate<GameObject>(prefab);
            // Copies keep the prefab's exact name, without the (Clone) suffix Instantiate adds.
            go.name = prefab.name;
            go.transform.position = Vector2.zero;
            var poolable = go.GetComponent<Poolable>();
            poolable.Init();
            poolable.SetActive(activate);
            objectsForType.Add(poolable);
            
            ParticleSystem[] particleSystems = go.GetComponentsInChildren<ParticleSystem>();
            if (particleSystems != null) {
                foreach (ParticleSystem toPlay in particleSystems) {
                    toPlay.Play();
                }
            }
            // Pooled objects survive scene loads.
            DontDestroyOnLoad(go);
            go.transform.position = farGalaxy;
        }

        if (!pooledObjects.ContainsKey(info.type)) {
            pooledObjects.Add(info.type, objectsForType);
        } else
        {
            var typedObjects = pooledObjects[info.type];
            if (typedObjects == null)
            {
                pooledObjects[info.type] = objectsForType;
            } else
            {
                typedObjects.AddRange(objectsForType);
            }
            
        }
    }

    private void Preload(PoolableInfo info) {
        Load(info, true, 0);
    }

    public void PreparePool() {
        foreach (var typePool in pooledObjects) {
            foreach (var obj in typePool.Value) {
                obj.Return();
            }
        }
    }

    public bool HasObjectForType(string type) {
        // Throws KeyNotFoundException for a name that no loaded prefab registered.
        return HasObjectForType(stringToObjectTypeMap[type]);
    }

    public bool HasObjectForType(ObjectType type) {
        return pooledObjects.ContainsKey(type);
    }

    public Poolable GetObject(string type){
        return GetObject(stringToObjectTypeMap[type]);
    }

    public Poolable GetObject(ObjectType type) {
        // A type that was never loaded throws KeyNotFoundException here instead of being loaded.
        List<Poolable> objectsOfType = pooledObjects[type];
        foreach(var obj in objectsOfType) {
            if (obj != null && !obj.IsActive()) {
                return obj;
            }
        }
        Load(GetInfoForType(type), false, 1);
        // The retry expects to pick up the copy just loaded inactive, so the pool grows by one per
        // miss.
        return GetObject(type);
    }
    
    public GameObject GetGameObject(ObjectType type) {
        List<Poolable> objectsOfType = pooledObjects[type];
        // The foreach casts every entry, so this type's pool must hold only PoolableGameObject
        // instances.
        foreach(PoolableGameObject obj in objectsOfType) {
            if (obj != null && !obj.IsActive()) {
                return obj.gameObject;
            }
        }
        Load(GetInfoForType(type), false, 1);
        return GetGameObject(type);
    }

    public void ReturnGameObject(GameObject go){
        go.SetActive(false);
        go.transform.position = farGalaxy;
    }

    public void ReturnObject(Poolable go)
    {
        if (go != null)
        {
            // Unlike ReturnGameObject, this deactivates without moving the object to the parking
            // position.
            go.SetActive(false);   
        }
    }
}
