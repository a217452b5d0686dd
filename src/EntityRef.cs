using UnityEngine;

// To reference Entity from its GameObject
public class EntityRef : MonoBehaviour
{
    /// <summary>
    /// Back-reference from a GameObject to its Entity.
    /// </summary>
    public Entity Entity { get; set; }
}
