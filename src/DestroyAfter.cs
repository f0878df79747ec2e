using UnityEngine;

// this class is used for destory ath particle skidding objects
public class DestroyAfter : MonoBehaviour
{
    public float time; // duration wheel marks will stay on screen
    /// <summary>
    /// Invoke finds Destroy by name, so renaming it stops the hiding.
    /// </summary>
    void OnEnable()
    {
        Invoke("Destroy", time);
    }
    void Destroy()
    {
        gameObject.transform.parent = transform;
        gameObject.SetActive(false);
    }
}
