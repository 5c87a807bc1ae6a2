/*
 * Makes an Image pulse between transparent and opaque while its GameObject is active, switching
 * its Image and Button on and off with it.
 */
using UnityEngine.UI;
using UnityEngine;

public class MessageBlink : MonoBehaviour
{
    private bool blinkOn;
    public int aCol;
    public float t;
    private Image msg;
    public int turn;

    private void Awake()
    {
        turn = 1;
        msg = GetComponent<Image>();
    }
    private void Update()
    {
        if (blinkOn)
        {
            blinkProcess();
        }
    }

    private void blinkProcess()
    {
        // Each time more than 0.07 seconds of smoothed time builds up, alpha moves by 17 in the
        // current direction; 255 is 15 × 17, so a fade from 0 peaks in 15 ticks, then turn flips.
        // The clamp covers start values that are not multiples of 17.
        t += Time.smoothDeltaTime;

        if (t > 0.07f)
        {
            aCol += 17 * turn;
            t = 0;
            if (aCol >= 255 || aCol <= 0)
            {
                turn *= (-1);
                if (aCol > 255)
                    aCol = 255;
                else if (aCol < 0)
                    aCol = 0;
            }
            msg.color = new Color32(255, 255, 255, (byte)aCol);
        }
    }
    private void OnEnable()
    {
        gameObject.GetComponent<Image>().enabled = true;
        gameObject.GetComponent<Button>().enabled = true;
        msg.color = new Color32(255, 255, 255, 0);
        blinkOn = true;
    }
    private void OnDisable()
    {
        gameObject.GetComponent<Image>().enabled = false;
        gameObject.GetComponent<Button>().enabled = false;
        blinkOn = false;
    }
}
