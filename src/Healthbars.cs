/*
 * Shows a slider bar that follows its parent on screen and is hidden while health is full.
 */
using UnityEngine;
using UnityEngine.UI;
public class Healthbars : MonoBehaviour
{
    public Slider Slider;
    public Color low;
    public Color high;
    public Vector3 offset;

    public void SetHealth(int health, int maxHealth)
    {
        Slider.gameObject.SetActive(health < maxHealth);
        Slider.maxValue = maxHealth;
        Slider.value = health;
        // normalizedValue is health over max here, so 5 of 10 colors the fill halfway between low
        // and high.
        Slider.fillRect.GetComponentInChildren<Image>().color = Color.Lerp(low, high, Slider.normalizedValue);
    }

    void Update()
    {
        // Projects the parent's world position plus offset to screen pixels each frame, so the bar
        // tracks a moving owner.
        Slider.transform.position = Camera.main.WorldToScreenPoint(transform.parent.position + offset);
    }
}
