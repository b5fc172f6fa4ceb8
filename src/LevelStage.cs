/*
 * Describes one stage of a level read from JSON, with defaults of position 0, scroll speed 1 and
 * boss 0, plus its own MetaPlayer built from the same data.
 */
using FullSerializer;
using System.Linq;

namespace PrivoTro.DragonFire {
  [System.Serializable]
  public class LevelStage {
    public MetaPlayer MetaPlayer { get; private set; }
    public int Index;
    public float Position;
    public float ScrollSpeed;
    public int Boss;
    public int[] Characters;

    public LevelStage(int index, fsData data) {
      Index = index;

      var dict = data.AsDictionary;
      Position = JSONUtils.ParseFloat("Position", dict, 0f);
      ScrollSpeed = JSONUtils.ParseFloat("ScrollSpeed", dict, 1f);
      Boss = JSONUtils.ParseInt("Boss", dict, 0);

      MetaPlayer = new MetaPlayer();
      MetaPlayer.FromJSON(data);
      // Runs after FromJSON and copies in the active gear of the client's current player.
      MetaPlayer.SetActiveGear(ClientMetaGame.MetaPlayer.ActiveGear);
      Characters = JSONUtils.ToArray<int>("Characters", dict, new int[0]);
    }
  }
}
