using UnityEngine;

/// <summary>
/// The blur image effect behind the overlays, switched with enabled. Drawing the blur is the
/// renderer's work.
/// </summary>
public class RapidBlurEffect : MonoBehaviour
{
}
