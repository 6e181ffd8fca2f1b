/*
 * Declares an empty Prime31 component with no fields or behaviour.
 */
using UnityEngine;


namespace Prime31
{
	public class GCEventListener : MonoBehaviour
	{

	}
}
