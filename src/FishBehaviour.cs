using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Поведение одной рыбки. Навешивается на каждую модель рыбы в нагруженном аквариуме.
/// </summary>
public class FishBehaviour : NetworkBehaviour
{
    [SerializeField] private float _swimSpeed = 0.5f;
    [SerializeField] private float _rotationSpeed = 2f;
    [SerializeField] private float _waypointReachDistance = 0.15f;
    [SerializeField] private float _maxYOffset = 0.2f;
    
    public NetworkVariable<bool> IsHungry = new NetworkVariable<bool>();
    
    public bool Eating => _isEating;

    public bool WasHungryToday => _wasHungryToday;

    private Aquarium _aquarium; 
    private GameObject _model;

    private Vector3 _targetPoint;
    private bool _isEating;
    private bool _hasTarget;
    private bool _wasHungryToday;

    public GameObject Model => _model;

    /// <summary>
    /// Stays disabled until Activate, so a pooled fish does no work before it is assigned.
    /// </summary>
    private void Awake()
    {
        enabled = false;
    }

    /// <summary>
    /// Clears every per-fish flag. Only the server may write IsHungry.
    /// </summary>
    public void Activate(Aquarium aquarium, GameObject model)
    {
        _aquarium = aquarium;
        _model = model;
        _isEating = false;
        _hasTarget = false;
        _wasHungryToday = false;
        enabled = true;

        // ВАЖНО: Сброс состояния голода при каждой активации,
        // чтобы гарантировать чистый старт каждый раз.
        if (IsServer)
        {
            IsHungry.Value = false;
        }
    }

    public void Deactivate()
    {
        _aquarium = null;
        _model = null;
        _isEating = false;
        _hasTarget = false;
        enabled = false;
    }

    /// <summary>
    /// Вызывается сервером при переходе на новый день.
    /// </summary>
    public void MakeHungry()
    {
        // _wasHungryToday is set only on the server instance. ResetDay clears it, and Deactivate
        // does not.
        if (!IsServer) return;
        
        IsHungry.Value = true;
        _wasHungryToday = true;
    }

    /// <summary>
    /// Вызывается сервером при кормлении.
    /// </summary>
    public void Feed()
    {
        if (!IsServer) return;
        
        IsHungry.Value = false;
        // Clearing the target makes the next tick pick a fresh waypoint.
        _isEating = false; 
        _hasTarget = false;
    }

    /// <summary>
    /// Вызывается сервером при переходе на новый день для сброса статистики смерти.
    /// </summary>
    public void ResetDay()
    {
        _wasHungryToday = false;
    }

    /// <summary>
    /// Вызывается из Update() контроллера аквариума.
    /// Двигает рыбку к точке и поворачивает в сторону движения.
    /// </summary>
    public void TickSwim(float deltaTime, Bounds swimBounds)
    {
        if (_model == null) return;

        var modelPos = _model.transform.position;

        if (!_hasTarget)
        {
            _targetPoint = GetRandomPoint(swimBounds, modelPos.y);
            _hasTarget = true;
        }

        Vector3 direction = _targetPoint - modelPos;

        // A fish that reaches its food waits there until Feed clears _isEating.
        if (direction.magnitude < _waypointReachDistance)
        {
            if (_isEating) return;
            _targetPoint = GetRandomPoint(swimBounds, modelPos.y);
        }

        Vector3 moveDir = direction.normalized;

        // Движение
        _model.transform.position = Vector3.MoveTowards(
            modelPos,
            _targetPoint,
            _swimSpeed * deltaTime
        );

        // Поворот
        if (moveDir != Vector3.zero)
        {
            Quaternion targetRot = Quaternion.LookRotation(moveDir);
            // The blend factor depends on frame rate. For example, 2 × 0.02 s moves 4% of the way
            // to the target each frame.
            _model.transform.rotation = Quaternion.Slerp(
                _model.transform.rotation,
                targetRot,
                _rotationSpeed * deltaTime
            );
        }
    }

    /// <summary>
    /// Вызывается, когда в аквариум бросают еду.
    /// </summary>
    public void TryEat(Vector3 foodPosition)
    {
        // IsHungry is synced, so clients can run this check too.
        if (!IsHungry.Value) return;

        _targetPoint = foodPosition;
        _hasTarget = true;
        _isEating = true;
    }

    /// <summary>
    /// Случайная точка в пределах Bounds.
    /// Y-координата ограничена ±<see cref="_maxYOffset"/> от текущей высоты рыбы,
    /// чтобы она не запрыгивала на поверхность.
    /// </summary>
    private Vector3 GetRandomPoint(Bounds bounds, float currentY)
    {
        // With the fish at y 1.0, an offset of 0.2 and bounds y from 0 to 1.1, the height range is
        // 0.8 to 1.1.
        float minY = Mathf.Max(bounds.min.y, currentY - _maxYOffset);
        float maxY = Mathf.Min(bounds.max.y, currentY + _maxYOffset);

        return new Vector3(
            Random.Range(bounds.min.x, bounds.max.x),
            Random.Range(minY, maxY),
            Random.Range(bounds.min.z, bounds.max.z)
        );
    }
}
