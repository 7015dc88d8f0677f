/*
 * On each enable, assigns a random sprite; Random.Range's exclusive max makes every index
 * possible.
 */
using UnityEngine;

public class SetSpriteOnEnable : MonoBehaviour
{
    public SpriteRenderer renderer;
    public Sprite[] availableSprites;
    
    private void OnEnable() {
        renderer.sprite = availableSprites[Random.Range(0, availableSprites.Length)];
    }
}
