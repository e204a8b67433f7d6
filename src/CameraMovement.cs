/*
 * Moves a camera rig across the ground plane inside fixed x and z limits. It moves by keyboard and
 * by click-dragging a point on the ground, which it finds through
 * BuildingSystem.GetMouseWorldPosition. It turns its yaw with a key axis or with the middle mouse
 * button and mouse motion, and zooms by easing a Cinemachine position composer's CameraDistance
 * toward a clamped target. Drag start and end come from input events, while the drag movement is
 * applied in LateUpdate. Every motion is scaled by SettingsManager's temporary building
 * sensitivity when a SettingsManager exists, and by 1 otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using Unity.Cinemachine;
using DG.Tweening;

public class CameraMovement : MonoBehaviour
{
    /// <summary>
    /// Single instance: a second one destroys its own GameObject in Awake, and OnDestroy clears
    /// this field only when it points at the instance being destroyed.
    /// </summary>
    public static CameraMovement Instance;

    [Header("Movement Settings")]
    [SerializeField]
    private float moveSpeed = 10f;
    [SerializeField]
    private float rotationSpeed = 150f;
    /// <summary>
    /// Limits for the rig's position, applied after both keyboard movement and dragging.
    /// </summary>
    [SerializeField] 
    private float minX = -20f, maxX = 20f;
    [SerializeField] 
    private float minZ = -20f, maxZ = 20f;

    [Header("Zoom Settings")]
    [SerializeField] 
    private CinemachinePositionComposer cam;
    [SerializeField] 
    private float zoomSpeed = 2f;
    [SerializeField] 
    private float zoomLerpSpeed = 4f;
    [SerializeField] 
    private float minZoom = 4f, maxZoom = 12f;
    /// <summary>
    /// Distance that HandleCameraZoom eases toward, kept between minZoom and maxZoom whenever input
    /// changes it.
    /// </summary>
    private float targetZoom;

    [HideInInspector] 
    public bool movementEnabled = true;

    [HideInInspector]
    public bool hasDraggedCamera = false;
    private bool dragging = false;
    
    private Vector3 lastWorldPoint;
    private Vector3 dragStartPoint;

    [Header("Mouse Controls Settings")]
    private InputSystem_Actions inputs;

    [Header("Drag Settings")]
    [SerializeField] 
    private float maxInitialDelta = 5f;
    [SerializeField] 
    private float minMoveThreshold = 0.001f;
    [SerializeField]
    private float dragThreshold = 0.1f;
    private void Awake()
    {
        inputs = new InputSystem_Actions();

        // Starting from the current distance keeps the zoom lerp from moving the camera before any
        // input; without a composer it uses the midpoint, 8 with the default limits.
        if (cam != null)
            targetZoom = cam.CameraDistance;
        else
            targetZoom = (minZoom + maxZoom) * 0.5f;

        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void OnEnable()
    {
        // inputs is null only after OnDestroy, so enabling again after that binds nothing.
        if (inputs == null) return;
        inputs.Building.Enable();
        inputs.Building.Confirm.started += StartDragging;
        inputs.Building.Confirm.canceled += EndDragging;

    }

    private void OnDisable()
    {
        if (inputs == null) return;
        inputs.Building.Confirm.started -= StartDragging;
        inputs.Building.Confirm.canceled -= EndDragging;
        inputs.Building.Disable();
    }

    private void OnDestroy()
    {
        if (inputs != null)
        {
            inputs.Building.Disable();
            inputs.Dispose();
            inputs = null;
        }

        if (Instance == this) Instance = null;
    }

    private void Update()
    {
        if (movementEnabled)
            HandleCameraMovement();  

        HandleCameraRotation();  
        HandleCameraZoom();
    }

    private bool IsMouseInsideScreen()
    {
        Vector3 mousePos = Input.mousePosition;
        // Inclusive check against the screen size, read through the legacy Input.mousePosition.
        return mousePos.x >= 0 && mousePos.x <= Screen.width && mousePos.y >= 0 && mousePos.y <= Screen.height;
    }

    private void HandleCameraMovement()
    {
        // если над UI — не двигаем камеру
        if (EventSystem.current.IsPointerOverGameObject()) return;

        Vector2 keyboardInput = inputs != null ? inputs.Building.MoveCamera.ReadValue<Vector2>() : Vector2.zero;
        if (keyboardInput == Vector2.zero) return;

        // Input is turned by the rig's yaw so forward follows the view: at yaw 90, input (0,1)
        // becomes world (1,0,0).
        Vector3 direction = Quaternion.Euler(0, transform.eulerAngles.y, 0) * new Vector3(keyboardInput.x, 0, keyboardInput.y);
        float sens = SettingsManager.Instance ? SettingsManager.Instance.GetTempBuildingSensitivity() : 1f;
        Vector3 offset = direction * (moveSpeed * sens) * Time.deltaTime;

        Vector3 newPosition = transform.position + offset;
        newPosition.x = Mathf.Clamp(newPosition.x, minX, maxX);
        newPosition.z = Mathf.Clamp(newPosition.z, minZ, maxZ);
        transform.position = newPosition;
    }

    private void StartDragging(InputAction.CallbackContext context)
    {
        if (EventSystem.current.IsPointerOverGameObject()) return;

        Vector3 mouseWorldPoint = BuildingSystem.Instance.GetMouseWorldPosition();
        // A drag only starts when the pointer ray hits the ground layer.
        if (!float.IsInfinity(mouseWorldPoint.x) && !float.IsInfinity(mouseWorldPoint.z))
        {
            lastWorldPoint = mouseWorldPoint;
            dragStartPoint = mouseWorldPoint;
            dragging = true;
            hasDraggedCamera = false;
        }
    }
    private void EndDragging(InputAction.CallbackContext context)
    {
        dragging = false;
    }

    /// <summary>
    /// Public entry that ignores input when movementEnabled is off, scales the delta by
    /// sensitivity, and clamps the result to the limits.
    /// </summary>
    public void DragCamera(Vector3 worldDelta)
    {
        if (!movementEnabled) return;
        float sens = SettingsManager.Instance ? SettingsManager.Instance.GetTempBuildingSensitivity() : 1f;
        
        Vector3 newPosition = transform.position + worldDelta * sens;
        newPosition.x = Mathf.Clamp(newPosition.x, minX, maxX);
        newPosition.z = Mathf.Clamp(newPosition.z, minZ, maxZ);
        transform.position = newPosition;
    }
    private void LateUpdate()   
    {
        // No drag movement while paused, even though the dragging flag stays set.
        if(!dragging || PauseController.Instance.IsPaused) return;

        Vector3 currentWorldPoint = BuildingSystem.Instance.GetMouseWorldPosition();
        if (float.IsInfinity(currentWorldPoint.x) || float.IsInfinity(currentWorldPoint.z)) return;

        // Смещение
        Vector3 worldDelta = lastWorldPoint - currentWorldPoint;

        // Защита от скачка
        if (worldDelta.magnitude > maxInitialDelta)
        {
            worldDelta = Vector3.ClampMagnitude(worldDelta, maxInitialDelta);
            // After a clamped jump, the current point becomes the new reference so the same jump
            // is not applied again.
            lastWorldPoint = currentWorldPoint;
        }

        if (worldDelta.sqrMagnitude < minMoveThreshold * minMoveThreshold)
        {
            // Moves below minMoveThreshold are dropped, but the reference still moves to the
            // current point.
            lastWorldPoint = currentWorldPoint;
            return;
        }
        if (!hasDraggedCamera && Vector3.Distance(dragStartPoint, currentWorldPoint) > dragThreshold)
        {
            hasDraggedCamera = true; // теперь точно драг
        }

        DragCamera(worldDelta);
        // The grabbed point stays the reference: after the move it lies under the pointer again.
    }

    #region Reset
    public void SetCameraPosition(Vector3 pos)
    {
        transform.position = pos;
    }
    public void ResetCamera()
    {
        transform.position = Vector3.zero;
    }
    #endregion

    #region Rotation
    private void HandleCameraRotation()
    {
        // Holding the middle button picks mouse rotation; otherwise the rotate key axis is used.
        bool rotateByMiddleClick = inputs != null && inputs.Building.MiddleClick.IsPressed();

        if (!IsMouseInsideScreen() || EventSystem.current.IsPointerOverGameObject() || cam == null)
            return;

        if (!rotateByMiddleClick)
        {
            // Model 1: QE
            float rotateInput = inputs.Building.RotateCamera.ReadValue<float>();
            if (rotateInput == 0f) return;

            float currentYaw = transform.eulerAngles.y;
            float sens = SettingsManager.Instance ? SettingsManager.Instance.GetTempBuildingSensitivity() : 1f;
            // With rotationSpeed 150, input 1, a 0.02 s frame and sensitivity 1, yaw grows by 3
            // degrees that frame.
            float newYaw = currentYaw + rotateInput * rotationSpeed * Time.deltaTime * sens;
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, newYaw, 0f);
        }
        else
        {
            // Model 2: middle click + mouse delta
            Vector2 mouseDelta = inputs != null ? inputs.Building.MouseDelta.ReadValue<Vector2>() : Vector2.zero;
            if (mouseDelta == Vector2.zero) return;

            float currentYaw = transform.eulerAngles.y;
            float sens = SettingsManager.Instance ? SettingsManager.Instance.GetTempBuildingSensitivity() : 1f;
            // Horizontal mouse motion for the frame, times rotationSpeed, deltaTime and
            // sensitivity, gives the yaw change in degrees.
            float newYaw = currentYaw + mouseDelta.x * rotationSpeed * Time.deltaTime * sens;
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, newYaw, 0f);
        }
    }
    #endregion

    #region Zoom
    private void HandleCameraZoom()
    {
        if (!IsMouseInsideScreen() || EventSystem.current.IsPointerOverGameObject() || cam == null)
            return;

        float zoomInput = inputs != null ? inputs.Building.Zoom.ReadValue<float>() : 0f;
        if (!Mathf.Approximately(zoomInput, 0f))
        {
            float sens = SettingsManager.Instance ? SettingsManager.Instance.GetTempBuildingSensitivity() : 1f;
            // The target builds from the current distance, not the last target. Holding zoom input
            // moves the target each frame, and the lerp eases toward it, also after the input stops.
            targetZoom = cam.CameraDistance - zoomInput * zoomSpeed * sens;
            // Example: at distance 10 with input 1 and zoomSpeed 2, the target becomes 8. At
            // distance 11 with input -1, it would be 13 and is clamped to 12.
            targetZoom = Mathf.Clamp(targetZoom, minZoom, maxZoom);
        }
        // Each frame closes zoomLerpSpeed times deltaTime of the gap, about 6 percent at 4 and 60
        // fps. The early return above also pauses this easing while the pointer is over UI or off
        // screen.
        cam.CameraDistance = Mathf.Lerp(cam.CameraDistance, targetZoom, zoomLerpSpeed * Time.deltaTime);
    }
    #endregion
}
