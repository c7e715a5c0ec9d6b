using UnityEngine;

public class Enrager : MonoBehaviour
{
    public bool IsEnraged = false;
    public GameObject SteamEars;
    private Animator _animator;

    // Start is called before the first frame update
    void Start()
    {
        _animator = GetComponent<Animator>();

        if (IsEnraged) Enrage();
    }

    // Update is called once per frame
    void Update()
    {

        // Re-applied every frame while enraged, so the ears and animator flag stay on.
        if (IsEnraged) Enrage();
    }

    public void Enrage()
    {
        // Without SteamEars, enraging leaves the animator untouched as well.
        if (SteamEars == null) return;

        SteamEars.SetActive(true);

        _animator.SetBool("IsEnrage",true);
    }
}
