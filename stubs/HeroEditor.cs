// Stand-in for the HeroEditor character asset: a character's look as the JSON of its parts, the
// animation-event relay, and the sprite collection whose ids the host fills with placeholders.
using System;
using System.Collections.Generic;
using HeroEditor.Common;
using HeroEditor.Common.Data;
using HeroEditor.Common.Enums;
using UnityEngine;

namespace HeroEditor.Common.Enums
{
    public enum WeaponType
    {
        Melee1H,
        Melee2H,
        MeleePaired,
        Bow,
        Firearm1H,
        FirearmPaired,
        Firearm2H,
        Supply
    }
}

namespace HeroEditor.Common.Data
{
    public class SpriteGroupEntry
    {
        public string Id;

        public SpriteGroupEntry(string id)
        {
            Id = id;
        }
    }
}

namespace HeroEditor.Common
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    public class SpriteCollection : MonoBehaviour
    {
        public List<SpriteGroupEntry> Head = new(), Body = new(), Ears = new(), Hair = new(), Helmet = new(), Armor = new(), Shield = new(),
            Bow = new(), MeleeWeapon1H = new(), MeleeWeapon2H = new(), Firearms1H = new(), Firearms2H = new(), Supplies = new();

        public static SpriteCollection Instance => FindObjectOfType<SpriteCollection>();
    }
}

namespace Assets.HeroEditor.Common.CharacterScripts
{
    public class Character : MonoBehaviour
    {
        public WeaponType WeaponType;
        /// <summary>
        /// A look here is only a map of part names to strings; nothing is drawn, and LoadFromJson
        /// needs a WeaponType entry.
        /// </summary>
        private SerializableDictionary<string, string> look = new();

        public void LoadFromJson(string json)
        {
            look = JsonUtility.FromJson<SerializableDictionary<string, string>>(json);
            WeaponType = Enum.Parse<WeaponType>(look["WeaponType"]);
        }

        public string ToJson() => JsonUtility.ToJson(look);
    }

    public class AnimationEvents : MonoBehaviour
    {
        public event Action<string> OnCustomEvent;

        // Called by an animation clip's event.
        public void CustomEvent(string eventName)
        {
            OnCustomEvent?.Invoke(eventName);
        }
    }
}
