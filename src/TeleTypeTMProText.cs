/*
 * Reveals a TextMeshPro text one more character per fixed update and wraps to an empty string
 * after the whole text has shown. Each instance starts at a random length.
 */
using UnityEngine;
using TMPro;
public class TeleTypeTMProText : MonoBehaviour 
{
    TextMeshPro text;

	private void Start () 
    {
        text = GetComponent<TextMeshPro> ();
        originalText = text.text;
        teleTypeCount = Random.Range(0, originalText.Length);
    }
	
    string originalText;


    int teleTypeCount = 0;
    private void FixedUpdate()
    {
        teleTypeCount++;
        
        // A count equal to Length is kept, so the full text is shown for one step before the wrap.
        if (teleTypeCount > originalText.Length) 
        {
            teleTypeCount = 0;
        }
        text.text = originalText.Substring(0, teleTypeCount);
    }
}
