/*
 * Empty component with no fields or behaviour of its own.
 */
using LitJson;
using UnityEngine;

public class RollercoasterPlay3CheckpointEditor : MonoBehaviour
{
}
