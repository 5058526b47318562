/*
 * Debug label showing RandomService's last random number each frame, removed in production builds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestShowRandomSeedController : MonoBehaviour
{
    public Text randomSeedText;

    void Update()
    {
        randomSeedText.text = RandomService.Instance.lastRandomNumber + string.Empty;
    }

    void Start()
    {
        if (AppConfig.IsProduction)
        {
            Destroy(gameObject);
        }
    }
}
