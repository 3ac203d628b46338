/*
 * Maps sprite names to the sprites in SpritesList, ignoring letter case. GetSprite rebuilds the
 * map whenever its size differs from the list's, then looks the name up. Ticking reloadSprites in
 * the inspector forces a rebuild.
 */
using UnityEngine;
using System.Collections.Generic;



[CreateAssetMenu]
public class SpriteManager : ScriptableObject {

    /// <summary>
    /// This map is not serialized, so it is empty after loading. The count check in GetSprite fills
    /// it on first use.
    /// </summary>
    private Dictionary<string, Sprite> spriteMap = new Dictionary<string, Sprite>(System.StringComparer.OrdinalIgnoreCase);

    public List<Sprite> SpritesList = new List<Sprite>();



    public bool reloadSprites;

    #region Public

    public Sprite GetSprite(string spriteName)
    {
        // Only a count mismatch triggers a rebuild, so replacing a sprite without changing the
        // count keeps the old mapping until Remap runs. Null entries or duplicate names keep the
        // map smaller than the list, so every lookup then remaps.
        if (spriteMap.Count != SpritesList.Count && SpritesList.Count > 0)
            Remap();

        Sprite s = null;
        spriteMap.TryGetValue(spriteName, out s);
        if (s == null)
        {
            Debug.LogError("No sprite in map: " + spriteName + " - Try add sprite to proper list or remap first.");
            return null;
        }
        return s;
    }

    public void Remap()
    {
        spriteMap.Clear();
        AddSpritesToMap(SpritesList);
    }

    #endregion

    #region Private

    private void AddSpritesToMap(List<Sprite> spritesList)
    {
        for (int i = 0; i < spritesList.Count; i++)
        {
            var s = spritesList[i];
            if (s)
            {
                // A later sprite with the same name, in any letter case, replaces the earlier one.
                spriteMap[s.name] = s;
            }
        }
    }
    #endregion

    #region Editor
    void OnValidate()
    {
        if (reloadSprites)
        {
            // Clearing the flag first makes it act as a one-shot button.
            reloadSprites = false;
            Remap();
        }
    }
    #endregion
}
