/*
 * Removes a configured set of tags from a unit on activation and adds the same tags back on
 * deactivation. The Tags parameter is parsed once in the constructor. During activation each
 * "TemporaryMarked" entry is overwritten in the list by a tag built from the power's unique id
 * plus the cast's random unique id. Deactivation therefore adds back that built tag, and later
 * activations of this instance no longer see the placeholder.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class RemoveTagsEffect : Effect
    {
        private List<string> tags;

        public RemoveTagsEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner) : base(config, data, owner)
        {
            Dictionary<string, fsData> prms = config["Params"].AsDictionary;

            string tags = JSONUtils.ParseString("Tags", prms, string.Empty);
            this.tags = TagTools.ParseTags(tags);
        }

        protected override void Activate(int unitId)
        {
            Unit character = GetCharacter(unitId);
            if (character == null)
            {
                return;
            }

            string temporaryTag = owner.power.uniqueId + NamedValues.GetNamedValueValue<int>(data.namedValues, NamedValues.PowerRandomUniqueId);

            // check if tag is a temporary mark and create the temporary mark dynamically
            for (int i = 0; i < tags.Count; i++)
            {
                if (tags[i].Equals("TemporaryMarked"))
                {
                    tags[i] = TagTools.CreateTemporaryTag(temporaryTag);
                }
                character.RemoveTag(tags[i]);
            }
        }

        protected override void Deactivate(int unitId)
        {
            Unit character = GetCharacter(unitId);
            if (character == null)
            {
                return;
            }

            foreach (string tag in tags)
            {
                character.AddTag(tag);
            }
        }
    }
}
