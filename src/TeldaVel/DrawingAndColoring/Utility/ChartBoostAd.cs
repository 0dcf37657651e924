/*
 * Empty MonoBehaviour; DisallowMultipleComponent limits each GameObject to one.
 */
namespace TeldaVel.DrawingAndColoring.Utility
{
    using UnityEngine;

    [DisallowMultipleComponent]
    public class ChartboostAd : MonoBehaviour
    { }
}
