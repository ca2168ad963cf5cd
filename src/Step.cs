/*
 * Colours a step's mesh with a two-colour vertex gradient and animates a short shift when the step
 * is marked as success or failed. Start paints the inactive pair; setColorSuccess and
 * setColorFailed paint their pair, and then over 0.7 seconds Update moves the start colour 20% of
 * the way toward the end colour. Another success or failure is ignored while that shift runs.
 */
using UnityEngine;

public class Step : MonoBehaviour
{


    public GameObject go;
    public int index;
    public float width;
    public float height;
    public float posX;
    public float posY;
    public bool slinkyLanded;

    public Color successStart;
    public Color successEnd;
    public Color failedStart;
    public Color failedEnd;
    public Color inactiveStart;
    public Color inactiveEnd;

    /// <summary>
    /// While set, currentStartColor and currentEndColor stay frozen, so each frame blends from the
    /// same base.
    /// </summary>
    bool changeColor;
    float changeTime = 0.7f;
    float changeAmount = 0.2f;
    float changerTimer;

    Color currentStartColor;
    Color currentEndColor;

    // Use this for initialization
    void Start()
    {
        setColors(inactiveStart, inactiveEnd);
    }

    // Update is called once per frame
    void Update()
    {
        if (changeColor)
        {
            changerTimer = changerTimer + Time.deltaTime;
            // Example: 0.35 s in, timeP is 0.5, so the start colour has moved 0.1 of the way to
            // the end colour.
            float timeP = changerTimer / changeTime;
            if (changerTimer > changeTime)
            {
                // On the final frame the flag is cleared before painting, so the blended start
                // colour becomes the new current colour.
                timeP = 1f;
                changeColor = false;
            }
            float newChangeP = timeP * changeAmount;

            Color totalColorDiff = currentEndColor - currentStartColor;
            Color newChangeColor = currentStartColor + (totalColorDiff * newChangeP);

            setColors(newChangeColor, currentEndColor);
        }
    }

    public void setColorSuccess()
    {
        setColors(successStart, successEnd, true);
    }

    public void setColorFailed()
    {
        setColors(failedStart, failedEnd, true);
    }

    void setColors(Color startC, Color endC)
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Color[] colors = new Color[mesh.vertices.Length];
        // Vertices 0 and 2 take the end colour and vertices 1 and 3 the start colour; the mesh
        // needs at least four vertices.
        colors[0] = endC;
        colors[1] = startC;
        colors[2] = endC;
        colors[3] = startC;
        mesh.colors = colors;
        if (!changeColor)
        {
            currentStartColor = startC;
            currentEndColor = endC;
        }

    }

    void setColors(Color startC, Color endC, bool effect)
    {
        if (!changeColor)
        {
            if (effect)
            {
                changerTimer = 0;
                changeColor = true;
            }

            Mesh mesh = GetComponent<MeshFilter>().mesh;
            Color[] colors = new Color[mesh.vertices.Length];
            colors[0] = endC;
            colors[1] = startC;
            colors[2] = endC;
            colors[3] = startC;
            mesh.colors = colors;

            currentStartColor = startC;
            currentEndColor = endC;
        }



    }
    /// <summary>
    /// Parses RRGGBB or RRGGBBAA hex after removing any 0x or #, with alpha defaulting to 255.
    /// Example: "#FF8000" gives (255, 128, 0, 255).
    /// </summary>
    public static Color hexToColor(string hex)
    {
        hex = hex.Replace("0x", "");
        hex = hex.Replace("#", "");
        byte a = 255;
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        if (hex.Length == 8)
        {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(r, g, b, a);
    }
}
