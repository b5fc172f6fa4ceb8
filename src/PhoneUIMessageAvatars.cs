/*
 * A singleton asset that maps actor ids to avatar sprites. The serialized list is turned into a
 * dictionary the first time it is used. The indexer returns null for unknown ids. FindName
 * resolves a character name to a known actor id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    [CreateAssetMenu(menuName = "DragonFire/PhoneUIMessageAvatars", fileName = "PhoneUIMessageAvatars")]
    public class PhoneUIMessageAvatars : SingletonScriptableObject<PhoneUIMessageAvatars>
    {
        [Serializable]
        public class AvatarEntry
        {
            public string actorId;
            public Sprite actorIcon;
        }

        [ SerializeField ]
        private List<AvatarEntry> avatars = new List<AvatarEntry>();


        private Dictionary<string , Sprite> _dict;

        public Dictionary<string , Sprite> dict
        {
            get
            {
                // Built only on first access, so later changes to the avatars list are not
                // reflected; with duplicate ids, the last entry in the list wins.
                if( _dict == null )
                {
                    _dict = new Dictionary<string , Sprite>();

                    foreach( var entry in avatars )
                    {
                        _dict[ entry.actorId ] = entry.actorIcon;
                    }
                }

                return _dict;
            }
        }

        public Sprite this[ string actorId ]
        {
            get
            {
                Sprite sprite;
                if( dict.TryGetValue( actorId , out sprite ) )
                {
                    return sprite;
                }

                return null;
            }
        }

        public string FindName( string characterName )
        {
            if( dict.ContainsKey( characterName ) )
            {
                return characterName;
            }

            // Fallback: returns the first id, in list order, that appears inside characterName.
            // For example, "GuardCaptain" with an entry "Guard" gives "Guard". Returns null when
            // no id matches.
            foreach( var key in avatars )
            {
                if( characterName.Contains( key.actorId ) )
                {
                    return key.actorId;
                }
            }

            return null;
        }
    }
}
