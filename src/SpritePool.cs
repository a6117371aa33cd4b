using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads every quest icon sprite once and serves them by lower-cased name.
/// </summary>
public class SpritePool : MonoBehaviour
{
    /// <summary>
    /// This is the singleton object.
    /// </summary>
    private static SpritePool instance;

    /// <summary>
    /// This is the list of pooled sprites, that gets instantiated only once.
    /// </summary>
    private Dictionary<string, Sprite> pooledSprites = new Dictionary<string, Sprite>();

    /// <summary>
    /// Gets and Sets the singleton instance for this object.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static SpritePool Instance
    {
        get
        {
            return instance;
        }

        private set
        {
            instance = value;
        }
    }

    /// <summary>
    /// Init values and instance for this class.
    /// </summary>
    protected virtual void Awake()
    {
        // Singleton Code
        if (null == Instance)
        {
            // Only the first instance becomes the singleton; later copies still preload their own
            // dictionary.
            Instance = GetComponent<SpritePool>();
        }

        PreloadCellQuestIcons();
    }

    /// <summary>
    /// This method will return the corresponding <see cref="Sprite"/> given a <see cref="string"/>.
    /// </summary>
    /// <param name="type">The type of <see cref="Sprite"/> required.</param>
    /// <returns><see cref="Sprite"/> filtered by <paramref name="type"/>.</returns>
    public Sprite GetSprite(string type)
    {
        // The key is lower-cased, as the stored names are; a missing key throws
        // KeyNotFoundException.
        return pooledSprites[type.ToLower()];
    }

    //preload all sprites once
    private void PreloadCellQuestIcons()
    {
        Object[] icons = Resources.LoadAll("quest_icons/", typeof(Sprite));

        foreach(Sprite sp in icons)
        {
            // Dictionary.Add throws if two sprites under the folder share a name, capitals aside.
            pooledSprites.Add(sp.name.ToLower(), sp);
        }
    }
}
