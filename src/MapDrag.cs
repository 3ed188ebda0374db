using System;
using UnityEngine;

/// <summary>
/// The map's scroll: dragging moves the camera up and down the level path while no panel is in
/// view; it tells the rest of the game when the map scene has loaded.
/// </summary>
public class MapDrag : MonoBehaviour
{
    public static MapDrag instance;
    public static event Action OnMapLoaded;

    public bool CanDrag = true;

    Vector3 lastPointer;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (OnMapLoaded != null)
        {
            OnMapLoaded();
        }
    }

    void Update()
    {
        Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (CanDrag && MenuPanel.CurrentlyIn == null && Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
        {
            Transform cam = Camera.main.transform;
            float y = Mathf.Clamp(cam.position.y - (pointer.y - lastPointer.y), 0, MapPositioner.instance.GetTopY());
            cam.position = new Vector3(cam.position.x, y, cam.position.z);
            pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        lastPointer = pointer;
    }
}
