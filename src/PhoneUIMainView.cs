namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The phone's home screen holding the app buttons. It has no title, so the top bar stays
    /// hidden, and back or home on it closes the phone.
    /// </summary>
    public class PhoneUIMainView : PhoneUIView
    {
        public override PhoneUIMenuState.View view
        {
            get { return PhoneUIMenuState.View.Main; }
        }

        public override bool requiresTopBar { get { return false; } }
    }
}
