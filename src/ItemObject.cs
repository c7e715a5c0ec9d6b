using UnityEngine;

public class ItemObject : MonoBehaviour
{

    private AudioSource _audioSource;
    private SpriteRenderer _spriteRenderer;
    public Item model;

    // Start is called before the first frame update
    void Start()
    {
        // Sets the Item layer in code, overriding whatever layer the prefab had.
        gameObject.layer = LayerMask.NameToLayer("Item");

        _audioSource = GetComponent<AudioSource>();
        _spriteRenderer = GetComponent<SpriteRenderer>();

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the player picks the item up, and only once.
        var player = collision.gameObject.GetComponent<PlayerController>();
        if (player == null || !_spriteRenderer.enabled) return;

        // The object hides right away but lives 0.5 s more so the pickup sound can finish.
        _spriteRenderer.enabled = false;
        Assets.Scripts.Core.AudioUtil.RandomizeClipPitchAndPlay(_audioSource, _audioSource.clip, 0.75f, 1.25f);

        if (model != null) model.Pickup(player);

        Invoke("DestroySelf", 0.5f);
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
