/*
 * Empty marker; AIControlTUT sets its handbrake inside triggers whose object carries it.
 */
using UnityEngine;

public class Brake60 : MonoBehaviour
{
}
