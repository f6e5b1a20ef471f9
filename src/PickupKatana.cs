using UnityEngine;

/// <summary>
/// The katana in the level. When the Player-tagged object enters its trigger it sets the static
/// hasKatana, which PlayerMovement reads before allowing a dash, and the katana is destroyed.
/// </summary>
public class PickupKatana : MonoBehaviour
{
    public static bool hasKatana = false;

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only the player picks the katana up
        if (other.CompareTag("Player"))
        {
            hasKatana = true;
            Destroy(gameObject);
        }
    }
}
