/*
 * Builds a random hero at runtime. Awake gives renderers private copies of their materials and
 * hands them to HeroFlashDamage. RandomizeCharacter tints skin, hair and clothes, picks body parts
 * and a class by weighted chance, and SetupEnemyOfClass shows that class's model, loads its data
 * into Hero and attaches a disabled Enemy component of the type named in the data. ForceStats does
 * the data and Enemy part for a given HeroDataSO only. Both then render a portrait after one
 * second, register it with SimulationUIService and destroy this component.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroGenerator : MonoBehaviour
{
    [System.Serializable]
    struct BodyParts
    {
        public List<Color> skinColors;
        public List<Color> hairColors;
    }

    [System.Serializable]
    struct Parts
    {
        public Transform container;
        public bool canBeNone;
    }

    [System.Serializable]
    struct HeroClass
    {
        public GameObject classContainer;
        public HeroDataSO heroData;
        public GameObject simulationProjectile;
    }

    [SerializeField] BodyParts bodyParts;
    [SerializeField] List<Parts> partsContainers = new List<Parts>();
    [SerializeField] List<HeroClass> heroClasses;
    [SerializeField] List<FSMGraph_SO> FSMs;    
    [SerializeField] EnemyParametersLocator enemyParametersLocator;

    [SerializeField] Camera pictureCamera;

    /// <summary>
    /// The keys are "body" and "objects". RandomizeCharacter reads both, so the hero's material
    /// names must contain Body and Objects.
    /// </summary>
    Dictionary<string, Material> materialInstances = new Dictionary<string, Material>();

    void Awake()
    {
        // One copy is made per distinct shared material, so renderers that shared a material also
        // share its copy, and tinting it recolors all of them.
        Dictionary<Material, Material> originalToInstance = new();
        Renderer[] allRenderers = GetComponentsInChildren<Renderer>();
        List<Material> instances = new();

        foreach (var renderer in allRenderers)
        {
            Material[] original = renderer.sharedMaterials;
            Material[] newMaterials = new Material[original.Length];

            for (int i = 0; i < original.Length; i++)
            {
                Material mat = original[i];
                // Empty material slots stay null in the new array.
                if (mat == null) continue;

                if (!originalToInstance.ContainsKey(mat))
                {
                    originalToInstance[mat] = new Material(mat);
                    originalToInstance[mat].name += "_Instance";
                    instances.Add(originalToInstance[mat]);
                }

                newMaterials[i] = originalToInstance[mat];
            }

            renderer.materials = newMaterials;
        }

        foreach (var pair in originalToInstance)
        {
            // If several material names contain Body, the one visited last keeps the key.
            if (pair.Key.name.Contains("Body"))
            {
                materialInstances["body"] = pair.Value;
            }
            else if (pair.Key.name.Contains("Objects"))
            {
                materialInstances["objects"] = pair.Value;
            }
        }

        var flashDamage = GetComponent<HeroFlashDamage>();
        flashDamage.Setup(instances);
    }

    public void RandomizeCharacter(Color clothesColor, List<ClassSpawnChance> spawnChances)
    {
        // Random.Range with ints excludes the upper bound, so the index is always valid; each
        // color list must hold at least one entry.
        materialInstances["body"].SetColor("_Color1", bodyParts.skinColors[Random.Range(0, bodyParts.skinColors.Count)]);
        materialInstances["body"].SetColor("_Color2", bodyParts.hairColors[Random.Range(0, bodyParts.hairColors.Count)]);
        materialInstances["objects"].SetColor("_Color1", clothesColor);

        foreach (var parts in partsContainers)
        {
            int childCount = parts.container.childCount;
            if (childCount == 0) continue;

            // With canBeNone, one extra index matches no child. Three children draw from 0 to 3,
            // and a roll of 3 hides all of them.
            int optionCount = parts.canBeNone ? childCount + 1 : childCount;
            int randomIndex = Random.Range(0, optionCount);

            for (int i = 0; i < childCount; i++)
            {
                parts.container.GetChild(i).gameObject.SetActive(i == randomIndex);
            }
        }

        HeroClass selectedClass = GetRandomHeroClass(spawnChances);

        SetupEnemyOfClass(selectedClass);
    }

    private void SetupEnemyOfClass(HeroClass selectedClass)
    {
        foreach (var heroClass in heroClasses)
        {
            // Only the container whose data matches the chosen class stays active.
            heroClass.classContainer.SetActive(heroClass.heroData.heroClass == selectedClass.heroData.heroClass);
        }

        var hero = GetComponent<Hero>();
        hero.heroClass = selectedClass.heroData.heroClass;
        hero.SetValues(selectedClass.heroData);
        hero.simulationProjectilePrefab = selectedClass.simulationProjectile;

        // The portrait coroutine starts here but waits a second, so the Enemy setup below runs
        // before it.
        StartCoroutine(CreateHeroPicture(hero));

        // If the type cannot be resolved or is not an Enemy, a warning is logged and setup stops.
        // The Hero keeps its stats but gets no Enemy component.
        var scriptType = TypeUtils.GetTypeFromName(selectedClass.heroData.EnemyScriptToAttach);
        if (scriptType == null)
        {
            Debug.LogWarning($"HeroGenerator: couldn't resolve type '{selectedClass.heroData.EnemyScriptToAttach}'.");
            return;
        }

        if (!typeof(Enemy).IsAssignableFrom(scriptType))
        {
            Debug.LogWarning($"HeroGenerator: the type '{scriptType.FullName}' doesn't derive from Enemy.");
            return;
        }

        var enemy = hero.gameObject.AddComponent(scriptType) as Enemy;
        if (enemy == null)
        {
            Debug.LogWarning($"HeroGenerator: AddComponent returned null for adding component type {scriptType.FullName}.");
            return;
        }

        // The lookup first seeks a graph named exactly after the class, then one whose name
        // appears inside the script name. With no match, a null graph is passed on.
        var fsmGraph = FSMs.FirstOrDefault(f => f.name == selectedClass.heroData.heroClass.ToString());
        if (fsmGraph == null)
        {
            fsmGraph = FSMs.FirstOrDefault(f => selectedClass.heroData.EnemyScriptToAttach.Contains(f.name));
        }

        enemy.SetupFromHeroData(selectedClass.heroData, fsmGraph, enemyParametersLocator);
        // The Enemy is left disabled, so it does not run until something enables it.
        enemy.enabled = false;
    }

    public void ForceStats(HeroDataSO heroData)
    {
        var hero = GetComponent<Hero>();
        hero.heroClass = heroData.heroClass;
        hero.SetValues(heroData);

        var scriptType = TypeUtils.GetTypeFromName(heroData.EnemyScriptToAttach);
        if (scriptType == null)
        {
            Debug.LogWarning($"HeroGenerator: couldn't resolve type '{heroData.EnemyScriptToAttach}'.");
            return;
        }

        if (!typeof(Enemy).IsAssignableFrom(scriptType))
        {
            Debug.LogWarning($"HeroGenerator: the type '{scriptType.FullName}' doesn't derive from Enemy.");
            return;
        }

        var enemy = hero.gameObject.AddComponent(scriptType) as Enemy;

        if (enemy != null)
        {
            enemy.enabled = false;

            // Only the script-name match is tried here, and the component is disabled before setup
            // instead of after.
            var fsmGraph = FSMs.FirstOrDefault(f => heroData.EnemyScriptToAttach.Contains(f.name));
            enemy.SetupFromHeroData(heroData, fsmGraph, enemyParametersLocator);
        }

        StartCoroutine(CreateHeroPicture(hero));
    }

    private IEnumerator CreateHeroPicture(Hero hero)
    {
        if (pictureCamera == null)
            yield break;

        // The picture is taken one second after setup.
        yield return new WaitForSeconds(1f);

        RenderTexture rt = new RenderTexture(100, 100, 24, RenderTextureFormat.ARGB32);
        rt.Create();
        pictureCamera.targetTexture = rt;

        pictureCamera.Render();

        // ReadPixels copies from RenderTexture.active, so the render texture must be made active
        // before the read.
        RenderTexture.active = rt;
        Texture2D tex = new Texture2D(100, 100, TextureFormat.ARGB32, false);
        tex.ReadPixels(new Rect(0, 0, 100, 100), 0, 0);
        tex.Apply();

        // The camera and active target are cleared and the render texture is freed, while the
        // Texture2D stays alive behind the sprite.
        pictureCamera.targetTexture = null;
        RenderTexture.active = null;
        rt.Release();
        Destroy(rt);

        Sprite heroPicture = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        var simulationUIService = ServiceLocator.Instance.AccessService<SimulationUIService>();
        simulationUIService.RegisterExplorer(hero, heroPicture);

        // Only this generator component is destroyed, not the hero, so the generator runs once per
        // hero.
        Destroy(this);
    }

    HeroClass GetRandomHeroClass(List<ClassSpawnChance> spawnChances)
    {
        float totalChance = 0f;
        foreach (var classData in spawnChances)
        {
            totalChance += classData.spawnChance;
        }

        // For example, chances 1, 3 and 6 give a total of 10. A roll of 2.5 passes 1, stops at 4
        // and picks the second entry.
        float randomValue = Random.Range(0f, totalChance);

        float accumulatedChance = 0f;
        foreach (var classData in spawnChances)
        {
            accumulatedChance += classData.spawnChance;
            if (randomValue <= accumulatedChance)
            {
                // If heroClasses has no entry for that class, FirstOrDefault returns a default
                // struct whose references are null.
                return heroClasses.FirstOrDefault(h => h.heroData.heroClass == classData.heroClass);
            }
        }

        // This is reached when spawnChances is empty or the roll ends up above the summed chances.
        return heroClasses[0];
    }
}
