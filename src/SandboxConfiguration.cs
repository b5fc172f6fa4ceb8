namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One backend sandbox: its display name, its address (a sandbox name, or a server URL when
	/// directAddress is set), the space it belongs to and its environment.
	/// </summary>
	public class SandboxConfiguration
	{
		public string name;
		public string address;
		public string spaceId;
		public OnlineConstants.SandboxEnv environment;
		public bool directAddress;

		public SandboxConfiguration(string name, string address, string spaceId, OnlineConstants.SandboxEnv environment, bool directAddress)
		{
			this.name = name;
			this.address = address;
			this.spaceId = spaceId;
			this.environment = environment;
			this.directAddress = directAddress;
		}
	}
}
