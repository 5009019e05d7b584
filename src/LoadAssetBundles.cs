/*
 * Loads sprites from Resources and caches them by name, so later lookups return the cached sprite
 * without loading again. Awake makes the newest instance the static Instance. CheckAssets preloads
 * a batch of names and raises isSearchingSprites until the batch is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadAssetBundles : MonoBehaviour
{
    public static LoadAssetBundles Instance;

    public bool isSearchingSprites = false;

    Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Loads the named sprites; isSearchingSprites stays true until they are all loaded.
    /// </summary>
    public void CheckAssets(string[] names)
    {
        isSearchingSprites = true;
        StartCoroutine(LoadSprites(names));
    }

    IEnumerator LoadSprites(string[] names)
    {
        foreach (string spriteName in names)
        {
            GetIconFromBundles(spriteName);
        }
        // The loads above are synchronous, so the flag clears one frame after CheckAssets is
        // called.
        yield return null;

        isSearchingSprites = false;
    }

    public Sprite GetIconFromBundles(string name)
    {
        Sprite sprite;
        if (!m_sprites.TryGetValue(name, out sprite))
        {
            sprite = Resources.Load<Sprite>(name);
            // A name with no sprite is cached as null as well, so it is not looked up again.
            m_sprites.Add(name, sprite);
        }
        return sprite;
    }
}
