// Stand-in for VoxelBusters' NPBinding (global namespace, as the game calls it without a using): the native services that the game reaches.
using VoxelBusters.NativePlugins;

public static class NPBinding
{
	public static GameServices GameServices { get; } = new GameServices();
	public static Sharing Sharing { get; } = new Sharing();
	public static UI UI { get; } = new UI();
	public static NetworkConnectivity NetworkConnectivity { get; } = new NetworkConnectivity();
}

namespace VoxelBusters.NativePlugins
{
	/// <summary>
	/// The device is always online here.
	/// </summary>
	public class NetworkConnectivity
	{
		internal NetworkConnectivity()
		{
		}

		public bool IsConnected => true;

		public void Initialise()
		{
		}
	}
}
