using UnityEngine;

public class FloorControl : MonoBehaviour
{
    private Vector3 initial_position;

    // Start is called before the first frame update
    void Start()
    {
        initial_position = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameController.Instance.IsGameOver)
        {
            return;
        }
        // Span of one full set of tiles: 15.36 * 3 = 46.08 units.
        float distance = WIDTH * MODEL_NUM;
        Vector3 p = initial_position;
        var value = ((Camera.main.transform.position.x - initial_position.x) / distance);
        // Jumps the tile by whole spans. A camera 30 units past the start gives 30/46.08 = 0.65,
        // which rounds to 1, so the tile moves 46.08 ahead.
        int int_value = Mathf.RoundToInt(value);
        p.x += int_value * distance;
        transform.position = p;
    }

    public static float WIDTH = 15.360f;
    public static int MODEL_NUM = 3;
}
