using Spine;
using UnityEngine;
using System.Collections;

namespace PrivoTro.DragonFire
{
  /// <summary>
  /// Places a breakable crate under a hero. The crate stage follows the hero's health-bar section,
  /// and the hero's bone height lifts the hero within the crate.
  /// </summary>
  public class PVPHeroCrateHandler : MonoBehaviour
  {
    private const float CrateOffestZ = 0.03f;

    // Names of the animations in the crate prefab - these should match the names that are put in the Spine-cootroller
    private string[] crateStages = new[] { "Stage4", "Stage3", "Stage2", "Stage1" };

    // The crate to spawn, added in init as child of the hero
    private GameObject crate;

    // The spine skeleton animation thats in the crate
    private SkeletonAnimation crateSkeleton;

    // The hero unit for wich the crate has been created
    private Unit unit;

    // The last active healthbar section, so that we know to switch animation
    private int lastActiveHealthBarSection = int.MaxValue;


    // for raising the hero character in the crate 
    int heroBoneIndex = -1;             //The index of the bone called "Hero" in the spine skeleton

    Vector3 heroTargetPosition = Vector3.zero;  // Updated to represent the target position of the unit.


    public float GetCrateHeight()
    {
      if (unit != null)
      {
        return unit.visualRootOffset.y;
      }
      else
      {
        return 0;
      }
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Init the hero crate. Should be called as soon as the hero is created to get everything nice and smooth
    /// </summary>
    /// <param name="unit">The unit for the crate</param>
    public void Init(Unit unit, Vector3 position)
    {
      this.unit = unit;

      GameObject cratePrefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>("CrateSoapboxPF");

      if (cratePrefab != null)
      {
        // Create the carte and set the parent (also calls Get Component in children :))
        crate = Instantiate(cratePrefab);

        // Add the crate to the scene, child to the unitroot
        crate.transform.parent = BattleField.Instance.unitsRoot;
        crate.transform.position = position + new Vector3(0, 0, CrateOffestZ);
        // Heroes with positive x face the other way, so the crate is mirrored on x.
        crate.transform.localScale = position.x > 0 ? new Vector3(-1, 1, 1) : Vector3.one;

        // Get hold of the spini in the crate prefab and play the last (4th healtbar/fourth animation spine) animation
        // This mirrors the current active healthbar active
        crateSkeleton = crate.GetComponentInChildren<SkeletonAnimation>();
        if (crateSkeleton != null)
        {
          crateSkeleton.AnimationName = crateStages[crateStages.Length - 1];
          crateSkeleton.Reset();
        }

        StartCoroutine(FindHeroBoneIndex());
      }
    }

    /// <summary>
    /// Waits one frame so the skeleton is built before the bone lookup. Until then heroBoneIndex
    /// stays -1 and UpdateHeroPosition does nothing.
    /// </summary>
    private IEnumerator FindHeroBoneIndex()
    {
      // Find the index of "Hero" in the spine structure
      yield return null;
      if (crate != null && crateSkeleton != null)
      {
        heroBoneIndex = crateSkeleton.skeleton.FindBoneIndex("Hero");
        if (heroBoneIndex == -1)
        {
          Debug.LogError("Crate " + crate.name + " is missing \"Hero\" bone!");
        }
      }
    }


    /// <summary>
    /// Returns the stage the crate should have. Forced crate break if unit is dying.
    /// </summary>
    /// <returns>Crate index stage</returns>
    private int GetActiveCrateState()
    {
      if (unit.GetState() == Unit.State.Dying)
      {
        return 0;
      }
      else 
      {
        // Health section plus one, clamped to 0..3. For example, section 2 gives stage index 3,
        // and section 5 is clamped to 3.
        return Mathf.Clamp(unit.activeHealthBarSection + 1, 0, crateStages.Length - 1);
      }
    }

    // Update is called once per frame
    void Update()
    {
      // Fix the position of the hero in the crate each frame
      UpdateHeroPosition();

      // Get the state of the crate - as defined by the hero unit
      int activeCrateState = GetActiveCrateState();

      // Do we need to update the crate state?
      if (lastActiveHealthBarSection != activeCrateState)
      {
        // Switch the spine controller (in the crate) to play the new stage, the animations are named "Stage1, Stage2..." etc.
        if (crateSkeleton != null)
        {
          crateSkeleton.AnimationName = crateStages[activeCrateState];
          crateSkeleton.Reset();
        }

        // Only a drop in stage index means damage. The first frame also counts, because the
        // starting value is int.MaxValue.
        if (lastActiveHealthBarSection > activeCrateState)
        {
          // Spawn the crate breaking effect
          var poofFX = BattleField.Instance.prefabPool.Spawn("CratePoofFX");

          // Stage 2 picks variation 0, stage 0 picks variation 2, and stage 3 gives -1, which
          // plays no sound.
          int crateVariation = Mathf.Clamp(2 - activeCrateState, -1, SoundEvents.PVPBattleBoxBoxVariations.Length - 1);
          if (crateVariation >= 0)
          {
            // Hero hit 
            DragonFireSound.PostEvent("Play_Box_Break", crate.gameObject);
            DragonFireSound.SetSwitch("BoxHealth", SoundEvents.PVPBattleBoxBoxVariations[crateVariation], crate.gameObject); 
          }
          if (!CheatSceneHandler.IsVFXDisabled() || poofFX != null) // make sure we still get the effect, if we have to clean up
          {
            poofFX.transform.position = crate.transform.position;
          }
        }

        // Save the last state
        lastActiveHealthBarSection = GetActiveCrateState();
      }
    }

    public void Dying()
    {
      heroTargetPosition = Vector3.zero;  // ease out to zero position
    }
    
    /// <summary>
    /// Update the hero position in the spines. Slide him up/down. 
    /// Use a bone called "Hero" in the spine structure, takes the height of that bone and moves the hero to that position plus a offset.
    /// </summary>
    void UpdateHeroPosition()
    {
      if (heroBoneIndex != -1 && crateSkeleton != null)
      {
        float unitHeight;

        if (unit.GetState() != Unit.State.Dying)
        {
          Bone bone = crateSkeleton.skeleton.Bones.Items[heroBoneIndex];
          // Mirroring the crate on y flips the sign of the bone height, so it is flipped back
          // here.
          float bonePos = bone.worldY * Mathf.Sign(crateSkeleton.transform.localScale.y);

          unitHeight = bonePos * unit.transform.localScale.y;
          heroTargetPosition = new Vector3(0, unitHeight, 0);
        }
        // A factor of 1 moves the offset straight to the target in one frame. Lower it to get an
        // eased slide.
        unit.visualRootOffset += (heroTargetPosition - unit.visualRootOffset) * 1f;
        
        unit.visualRoot.transform.localPosition = unit.visualRootOffset;
      }
    }
  }
}
