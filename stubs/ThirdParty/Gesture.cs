// Stand-in for Gesture (EasyTouch, a touch-input plug-in for Unity): the data handed to every EasyTouch event handler.
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public int touchCount;
    public Vector2 startPosition;
    public Vector2 position;
    public Vector2 deltaPosition;
    public float actionTime;
    public float deltaTime;
    public GameObject pickObject;

    public Gesture()
    {
    }

    public Gesture(Vector2 startPosition, Vector2 position, Vector2 deltaPosition)
    {
        this.startPosition = startPosition;
        this.position = position;
        this.deltaPosition = deltaPosition;
    }
}
