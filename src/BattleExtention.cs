/*
 * Extension lookups over a list of battle characters: picking the closest other character,
 * preferring those not behind it on the x axis, and finding a character by its network view id.
 * Both scan the list from the last index to the first.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BattleExtention
{
    /// <summary>
    /// Compares squared distances, which keeps the same order as real distances without a square
    /// root. When the forward-only pass finds nothing, it repeats once with the filter off. It
    /// returns null only if the list holds nothing but self, or is empty.
    /// </summary>
    public static EntityCharacter FindNearestTarget(this List<EntityCharacter> characters, EntityCharacter self, bool i_bCheckForwardOnly = true)
    {
        EntityCharacter candidate = null;
        float distance = float.PositiveInfinity;
        float temp = 0;

        for (int i = characters.Count; --i >= 0;)
        {
            // skip self
            if (self == characters[i])
                continue;

            // "Forward" means x greater than or equal to self's x, so a character at the same x
            // still counts.
            if (i_bCheckForwardOnly && characters[i].transform.position.x < self.transform.position.x)
                continue;

            temp = Vector3.SqrMagnitude(characters[i].transform.position - self.transform.position);
            // The strict comparison keeps the first candidate met on a tie, which is the higher
            // list index because the loop runs backwards.
            if (temp < distance)
            {
                distance = temp;
                candidate = characters[i];
            }
        }

        // 전방에 적이 없으면 다시 뒷방까지 포함해서 적을 찾겠다.
        if (candidate == null && i_bCheckForwardOnly) {
            return FindNearestTarget(characters, self, false);
        }

        return candidate;
    }

    public static EntityCharacter FindCharacterById(this List<EntityCharacter> characters, int moonbitViewId)
    {
        // Because the scan runs backwards, a duplicate id returns the entry with the highest
        // index; no match returns null.
        for (int i = characters.Count; --i >= 0;)
        {
            if (characters[i].monobitView.viewID == moonbitViewId)
                return characters[i];
        }
        return null;
    }
}
