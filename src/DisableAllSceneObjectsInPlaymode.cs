/*
 * Declares a component that runs in edit mode and has no members.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisableAllSceneObjectsInPlaymode : MonoBehaviour
{
}
