/*
 * Asset holding one height map texture and its generation settings per level, in a list kept
 * sorted by HeightMap.CompareTo so the string indexer can find entries by binary search. The list
 * is sorted again before saving and after loading, which keeps that order valid after inspector
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[CreateAssetMenu(fileName = "HeightMaps", menuName = "Ships3D/HeightMaps")]
public class HeightMapGenerator : ScriptableObject, ISerializationCallbackReceiver
{
    [Serializable]
    public class HeightMap : IComparable<HeightMap>
    {
        [SerializeField]
        public string level;
        public Texture2D texture;
        public GenerationParams genParams;

        public HeightMap(string levelName)
        {
            level = levelName;
        }

        static public implicit operator HeightMap(string levelName)
        {
            return new HeightMap(levelName);
        }

        public int CompareTo(HeightMap other)
        {
            int thisNumber, otherNumber = 0;
            // The regex takes the first run of digits in each name. If either name has none,
            // TryParse fails on the empty match and plain string order is used. Example: Level2
            // against Level10 compares 2 with 10 and puts Level2 first, which string order would
            // not.
            bool bothNumbered = int.TryParse(Regex.Match(level, @"\d+").Value, out thisNumber) && int.TryParse(Regex.Match(other.level, @"\d+").Value, out otherNumber);
            return bothNumbered && thisNumber != otherNumber ? thisNumber.CompareTo(otherNumber) : level.CompareTo(other.level);
        }
    }

    [Serializable]
    public class GenerationParams
    {
        [Range(1, 10)]
        public float maxDistance = 2;
        [Range(0.5f, 5f)]
        public float sharpness = 1.5f;
        [Range(5, 10)]
        public int sizePower = 8;
        public Vector2 sceneSize = new Vector2(100, 100);
    }

    public GenerationParams genParams;
    public List<HeightMap> heightMaps = new List<HeightMap>();

    public HeightMap this[string levelName]
    {
        get
        {
            // The string converts implicitly to a HeightMap, so BinarySearch compares by level
            // name; a missing level yields null.
            int index = heightMaps.BinarySearch(levelName);
            return index >= 0 ? heightMaps[index] : null;
        }
        set
        {
            if (value == null)
            {
                int index = heightMaps.BinarySearch(levelName);
                if (index >= 0)
                {
                    heightMaps.RemoveAt(index);
                }
            }
            else
            {
                // This is keyed by value.level, not levelName. A negative result is the complement
                // of the insertion point, so -3 inserts at index 2 and the sorted order holds.
                int index = heightMaps.BinarySearch(value.level);
                if (index < 0)
                {
                    heightMaps.Insert(~index, value);
                }
                else
                {
                    heightMaps[index] = value;
                }
            }
        }
    }

    public void OnBeforeSerialize()
    {
        heightMaps.Sort();
    }

    public void OnAfterDeserialize()
    {
        heightMaps.Sort();
    }
}
