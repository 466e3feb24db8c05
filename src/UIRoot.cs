/*
 * Exposes two scene references, LayerRoot and UICamera, to be assigned in the Unity inspector.
 */
using UnityEngine;



public class UIRoot : MonoBehaviour
{
    public Transform LayerRoot;
    public Camera UICamera;
}
