/*
 * Declares a MonoBehaviour named RestartLevel with no members of its own.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class RestartLevel : MonoBehaviour
{
}
