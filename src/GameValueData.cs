/*
 * Integer game values keyed by GameValueId. Unset ids read as 0, and each SetValue broadcasts
 * GameValueChanged with the old and new value. MiscData packs boolean flags into a single stored
 * value.
 */
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
    public struct GameValueData
    {
        public GameValueId id;
        public int newValue;
        public int oldValue;
        public GameValueData(GameValueId id, int oldValue, int newValue)
        {
            this.id = id;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }
    }   

    public class GameValues
	{
		private Dictionary<GameValueId, int> values;

        public GameValues()
        {
            this.values = new Dictionary<GameValueId, int>();
        }

        /// <summary>
        /// A new id reports 0 as its old value. The broadcast goes out even when the value does not
        /// change.
        /// </summary>
        public void SetValue(GameValueId id, int value)
		{
            int oldValue = 0;
            if (!this.values.ContainsKey(id))
                this.values.Add(id, value);
            else
            {
                oldValue = values[id];
                this.values[id] = value;
            }
            Messenger<GameValueData>.Broadcast("GameValueChanged", new GameValueData(id, oldValue, value));
		}

        public int GetValue(GameValueId id)
        {
            return values.GetValueOrDefault(id, 0);
        }

        /// <summary>
        /// The flag is ORed in or masked out. For example, stored 1 and data 4 give 5 when set, and
        /// stored 5 with data 4 cleared gives 1.
        /// </summary>
        public void SetMiscValue(MiscGameValueData data, bool value)
        {
            int values = GetValue(GameValueId.MiscData);

            if (value)
                values |= (int)data;
            else
                values &= ~((int)data);

            SetValue(GameValueId.MiscData, values);
        }

        public bool GetMiscValue(MiscGameValueData data)
        {
           int values = GetValue(GameValueId.MiscData);
           
           // True only when every bit of data is set, which matters for masks with more than one
           // bit.
           return (values & (int)data) == (int)data;
        }
       
        /// <summary>
        /// Keys are decimal id strings, and values are truncated from 64-bit to int. No broadcast
        /// is sent.
        /// </summary>
        public void FromJSON(fsData jsonData) {
            this.values.Clear();

            var valuesDict = jsonData.AsDictionary;
            foreach(var keyValue in valuesDict) {
                var id = (GameValueId)int.Parse(keyValue.Key);
                var item = (int)keyValue.Value.AsInt64;
                this.values.Add(id, item);
            }
        }

        /// <summary>
        /// After a reset only ActiveEpisode holds a value, 1, and it is set directly without a
        /// broadcast.
        /// </summary>
        public void Reset()
        {
            this.values.Clear();
            
            // set default values
            values.Add(GameValueId.ActiveEpisode, 1);
        }
    }
}
