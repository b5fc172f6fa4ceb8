namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Hands a saved picture to the device's share dialog.
	/// </summary>
	public class ShareImageUtils : OnDemandSingletonMonoBehaviour<ShareImageUtils>
	{
		public void ShareImage(string imagePath)
		{
			NativeTools.Instance.ShareImage(imagePath);
		}
	}
}
