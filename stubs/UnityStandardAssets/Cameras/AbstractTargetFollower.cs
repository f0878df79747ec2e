// Stand-in for the Standard Assets base class of camera rigs that follow a target: only what
// PivotBasedCameraRig derives from.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
	public abstract class AbstractTargetFollower : MonoBehaviour
	{
	}
}
