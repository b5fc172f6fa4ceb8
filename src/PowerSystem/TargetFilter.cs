namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// A unit's preference among the enemies it may attack: enemies that pass the tag filter are
    /// taken before the others, and with ignoreAgroDistance also from beyond the agro range.
    /// Without a tag filter no enemy is preferred.
    /// </summary>
    public class TargetFilter
    {
        public TagFilter tagFilter;

        public bool ignoreAgroDistance;

        public bool PreferTarget(Unit unit)
        {
            if (tagFilter == null || unit == null)
            {
                return false;
            }

            return !tagFilter.ShouldFilterOut(new Selectable(unit.id, unit.position), string.Empty, false);
        }
    }
}
