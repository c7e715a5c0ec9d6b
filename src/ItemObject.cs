using UnityEngine;

public class ItemObject : MonoBehaviour
{

    private AudioSource _audioSource;
    private SpriteRenderer _spriteRenderer;
    public Item model;

    // Start is called before the first frame update
    void Start()
    {
        // Sets layer 12 in code, overriding whatever layer the prefab had.
        gameObject.layer = 12;

        _audioSource = GetComponent<AudioSource>();
        _spriteRenderer = GetComponent<SpriteRenderer>();

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The object hides right away but lives 0.5 s more so the pickup sound can finish.
        _spriteRenderer.enabled = false;
        Assets.Scripts.Core.AudioUtil.RandomizeClipPitchAndPlay(_audioSource, _audioSource.clip, 0.75f, 1.25f);

        // Layer 12 meets only the Player layer in the project's layer collision matrix, so only the player triggers this.
        if (model != null) model.Pickup(collision.gameObject.GetComponent<PlayerController>());

        Invoke("DestroySelf", 0.5f);
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
