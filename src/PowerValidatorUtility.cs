namespace PrivoTro.DragonFire
{
    using PowerSystem;

    // Contains common code for validating the usage of power
    public static class PowerValidatorUtility
    {
        // If we are supposed to have selection from another selectable object,
        // Check that there is at least one seleciton available
        // ex: the fan power can only be used on a hero
        public static bool ValidateMustHaveIncomingSelection(IPowerValidate effect, SimulatedSelections sim)
        {
            foreach (SimulatedSelections.SimulatedSelection sel in sim.selections)
            {
                // && binds tighter than ||, so a match on the node's type is tested on its own and
                // assumes nodeForSelection is never null.
                if (sel.effectForSelection != null && sel.effectForSelection.GetType() == effect.GetType() || sel.nodeForSelection.GetType() == effect.GetType())
                {
                    // A matching selection with no entries does not count; some other matching
                    // selection must have targets.
                    if (sel.selection.Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
