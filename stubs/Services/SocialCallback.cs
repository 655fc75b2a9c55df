// A plain stand-in for the receiver of the sign-in service's callbacks, which never come here.
using UnityEngine;

public class SocialCallback : MonoBehaviour
{
}
