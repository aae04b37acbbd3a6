// Stand-in for UnityEngine.SocialPlatforms: only its name is used (a using line in GameServicesManager); sign-in goes through VoxelBusters.
namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
	}
}
