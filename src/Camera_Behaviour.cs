/*
 * Free-fly camera: W, A, S and D move it, the scroll wheel moves it forward or back, holding the
 * middle mouse button pans, and holding the right mouse button turns it. Keycodes first turns key
 * and mouse events into held flags and starting cursor positions; Update then applies the moves.
 * Every move is scaled by one fixed step worked out from the first 50 frames, not by each frame's
 * deltaTime. Until that step is ready it is 0, so the camera does not move during those first
 * frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Camera_Behaviour : MonoBehaviour
{
    private float speed = 10; 
    private float cameraRotationSpeed = 100;
    private float scrollWheelSpeed = 700;
    private bool wDown;
    private bool sDown;
    private bool aDown;
    private bool dDown;
    private bool mouseScrollWheelDown;
    private bool rightMouseDown;
    private Vector3 startScrollWheelMousePosition;
    private Vector3 startRightMousePosition;
    private float circaTimeDeltaTime;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(CalculateAvgTimeDeltaTime());    
    }

    /// <summary>
    /// Averages deltaTime over 50 frames and then takes a quarter of it; at 60 fps that is about
    /// 0.0167 × 0.25 ≈ 0.0042, so W moves the camera about 0.042 units per frame.
    /// </summary>
    IEnumerator CalculateAvgTimeDeltaTime()
    {
        float deltaTimes = 0;
        int i = 0;
        while (i < 50)
        {
            deltaTimes += Time.deltaTime;
            // Yielding 0 waits one frame, so each pass adds the deltaTime of a new frame.
            yield return 0;
            i++;
        }
        circaTimeDeltaTime = deltaTimes / i;
        circaTimeDeltaTime *= 0.25f;
    }

    // Update is called once per frame
    void Update()
    {
        Keycodes();

        Vector3 pushPosition = new Vector3();
        // Scrolling is ignored while the pointer is over a UI element, so scrolling a panel does
        // not also move the camera.
        if (Input.GetAxis("Mouse ScrollWheel") != 0 && !EventSystem.current.IsPointerOverGameObject())
        {
            transform.position += transform.forward * scrollWheelSpeed * circaTimeDeltaTime * Input.GetAxis("Mouse ScrollWheel");
        }

        if (wDown)
        {
            pushPosition += transform.forward;
        }
        if (sDown)
        {
            pushPosition -= transform.forward;
        }
        if (aDown)
        {
            pushPosition -= transform.right;
        }
        if (dDown)
        {
            pushPosition += transform.right;
        }
        // Holding opposite keys cancels out, and holding two keys at right angles adds both
        // directions without normalising, so the diagonal is about 1.41 times faster.
        Camera.main.transform.position += pushPosition * circaTimeDeltaTime * speed;

        // Panning moves the opposite way from the mouse, scaled by 5 times the fixed step. The
        // starting position is reset after each use, so each frame only applies that frame's
        // movement.
        Vector3 mouse = transform.right * (startScrollWheelMousePosition.x - Input.mousePosition.x) * circaTimeDeltaTime * 5;
        Vector3 mouseY = transform.up * (startScrollWheelMousePosition.y - Input.mousePosition.y) * circaTimeDeltaTime * 5;
        if (mouseScrollWheelDown)
        {
            Camera.main.transform.position += mouse + mouseY;
            startScrollWheelMousePosition = Input.mousePosition;
        }

        // Horizontal mouse movement turns the camera about Y, and vertical movement tilts it about
        // X; moving the mouse up gives a negative change, which tilts the view up.
        float mouseX = (Input.mousePosition.x - startRightMousePosition.x) * circaTimeDeltaTime * cameraRotationSpeed;
        float mouseZ = (startRightMousePosition.y - Input.mousePosition.y) * circaTimeDeltaTime * cameraRotationSpeed;
        if (rightMouseDown)
        {
            // The new angles are built from this object's current angles and written to the main
            // camera; after that the starting position is reset, so turning also uses movement
            // since the last frame.
            Camera.main.transform.eulerAngles = new Vector3(transform.eulerAngles.x + mouseZ, transform.eulerAngles.y + mouseX, transform.eulerAngles.z);
            startRightMousePosition = Input.mousePosition;
        }
    }

    /// <summary>
    /// The flags are set on key or button down and cleared on up, so they hold true between those
    /// events; a release is only seen if this component is active on that frame.
    /// </summary>
    void Keycodes()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            wDown = true;
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            sDown = true;
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            dDown = true;
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            aDown = true;
        }
        if (Input.GetKeyUp(KeyCode.W))
        {
            wDown = false;
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            sDown = false;
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            dDown = false;
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            aDown = false;
        }
        // On a middle-button press, the current cursor position becomes the pan starting point,
        // and the cursor is kept inside the window and hidden while the button is held.
        if (Input.GetMouseButtonDown(2))
        {
            mouseScrollWheelDown = true;
            startScrollWheelMousePosition = Input.mousePosition;
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = false;
        }
        if (Input.GetMouseButtonUp(2))
        {
            mouseScrollWheelDown = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        // A right-button press keeps the cursor inside the window but does not hide it; on release
        // the cursor is freed and shown again.
        if (Input.GetMouseButtonDown(1))
        {
            rightMouseDown = true;
            startRightMousePosition = Input.mousePosition;
            Cursor.lockState = CursorLockMode.Confined;
        }
        if (Input.GetMouseButtonUp(1))
        {
            rightMouseDown = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
