/*
 * Runs the player's block sequence for one animated character. When the game starts, Play clones
 * the scene's interactable templates and calls NextIteration, which hands the current Control to
 * an action, logic or MPI interpreter. Each interpreter calls NextIteration back when it finishes,
 * so execution is a chain of callbacks, not a loop; logic blocks can jump through ModifyIteration.
 * Transfers between workers (broadcast, scatter, gather, send/recv) play a throw and fly a copy of
 * the item along an arc to the receiver's hand. Everything spawned during a run goes into
 * toBeDestroyed, and Dispose resets the worker and its shared MPI state for the next run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;

public class Worker : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Per-run clones made in Play and passed to each ActionInterpreter; Disassemble also adds the
    /// half it drops on the ground.
    /// </summary>
    private List<Interactable> interactables = new List<Interactable>();
    /// <summary>
    /// Every pickup spawned during a run; Dispose destroys the ones still alive.
    /// </summary>
    private List<InteractablePickup> toBeDestroyed = new List<InteractablePickup>();
    /// <summary>
    /// Starts at -1 so the first increment in NextIteration lands on index 0.
    /// </summary>
    private int currentIteration = -1;
    private int root;
    public int rank = 0;
    public bool mpiInitialized = false;
    public bool rankInitialized = false;
    public bool mpiFinalized = false;

    private GameObject gatherObject;
    private Interactable[] mainInteractables;
    private Transform pickupPos;
    private InteractablePickup pickedUpObject;

    /// <summary>
    /// Setting the value only toggles the HoldingObject animator flag and reparents the item to the
    /// hand; setting null does not destroy the previous object.
    /// </summary>
    public InteractablePickup PickedUpObject
    {
        get => pickedUpObject; set
        {
            pickedUpObject = value;
            if (value == null)
            {
                model.GetComponent<Animator>().SetBool("HoldingObject", false);
            }
            else
            {
                model.GetComponent<Animator>().SetBool("HoldingObject", true);
            }

            if (pickedUpObject == null) return;

            // Reparenting with a zero local offset makes the item follow the hand through every
            // animation.
            pickedUpObject.transform.SetParent(pickupPos, true);
            pickedUpObject.transform.localPosition = Vector3.zero;
        }
    }

    protected TextMeshProUGUI idText;
    private Vector3 initialStartPos;
    private Quaternion initialRotation;
    private Animator animator;
    private Transform model;
    private List<Control> controls;
    public bool runTimeError = false;
    private bool lastIfSentenceFalse;
    private bool isStopped;


    /// <summary>
    /// Both tweens are kept so Dispose can kill them if a run is stopped mid-walk.
    /// </summary>
    private TweenerCore<Vector3, Vector3, DG.Tweening.Plugins.Options.VectorOptions> moveTween;
    private Tweener rotTween;

    private void OnDisable()
    {
        // Mirrors the subscription in Start, so a disabled worker no longer reacts to StartGame.
        Controlboard._instance.StartGame -= Play;
    }

    protected void Start()
    {
        Controlboard._instance.StartGame += Play;
        // Needs a child named "Model" with a "PickupPos" child; otherwise the lines that follow
        // throw.
        model = transform.Find("Model");
        pickupPos = model.Find("PickupPos");
        initialStartPos = model.position;
        initialRotation = model.rotation;
        GetInteractableObjects();
        SetAndSpawnIdText();
        animator = model.GetComponent<Animator>();
    }

    void GetInteractableObjects()
    {
        // The child interactables are detached to the scene root so they stay put when the model
        // walks. They act as templates that are hidden during a run and shown again by Dispose.
        mainInteractables = transform.GetComponentsInChildren<Interactable>();
        foreach (Interactable interactable in mainInteractables)
        {
            interactable.transform.SetParent(null);
        }
    }

    void SetAndSpawnIdText()
    {
        GameObject idTextObj = Instantiate(Resources.Load("Text/IdText")) as GameObject;
        idText = idTextObj.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        // The label shows the rank once, as it is when Start runs.
        idText.text = rank.ToString();
    }
    private void SetIdTextPosRot()
    {
        idText.transform.position = model.position + Vector3.up * 1.25f;
        idText.transform.LookAt(Camera.main.transform.position);
        // The final rotation comes from this line: the text looks along the direction from the
        // camera to itself, so it reads correctly from the camera's view.
        idText.transform.rotation = Quaternion.LookRotation(idText.transform.position - Camera.main.transform.position);
    }

    private void Update()
    {
        SetIdTextPosRot();
    }

    public void Animate(string animation)
    {
        animator.Play(animation);
    }

    /// <summary>
    /// The destination is flattened to the model's current height so movement stays horizontal. The
    /// move is speed-based at 1 unit per second, while turning on the Y axis takes 0.25 s. The loop
    /// polls every frame until the model is within stoppingDistance. If Dispose sets isStopped, the
    /// coroutine exits without calling onFinished, and the block chain halts.
    /// </summary>
    public IEnumerator Move(Vector3 destination, Action onFinished, float stoppingDistance = 0)
    {
        destination = new Vector3(destination.x, model.position.y, destination.z);
        moveTween = model
             .DOMove(destination, 1f)
             .SetSpeedBased()
             .SetUpdate(false);
        rotTween = model.DOLookAt(destination, 0.25f, AxisConstraint.Y)
             .SetUpdate(false);
        Animate("Walking");
        while (Vector3.Distance(destination, model.position) > stoppingDistance)
        {
            if (isStopped) yield break;
            yield return 0;
        }
        moveTween.Kill();
        rotTween.Kill();
        Animate("Idle");
        onFinished?.Invoke();
    }

    private void Play(List<Control> controls)
    {
        this.controls = controls;
        isStopped = false;
        foreach (Interactable interactable in mainInteractables)
        {
            // Each run works on fresh copies named like their templates and bound to this worker,
            // so the templates can be restored untouched.
            var go = Instantiate(interactable.gameObject);
            var comp = go.GetComponent<Interactable>();
            go.name = interactable.name;
            comp.worker = this;
            this.interactables.Add(comp);
            interactable.gameObject.SetActive(false);
        }

        NextIteration();
    }

    public void PickupItem(InteractablePickup pickedUpObject)
    {
        PickedUpObject = pickedUpObject;
    }
    public void InstantiateAndPickupInteractable(GameObject pickupObject)
    {
        GameObject instance = Instantiate(pickupObject);
        PickedUpObject = instance.GetComponent<InteractablePickup>();
        toBeDestroyed.Add(PickedUpObject);
    }

    private InteractablePickup InstantiateInteractable(GameObject interactablePickup, Vector3 startPos)
    {
        GameObject instance = Instantiate(interactablePickup);
        instance.transform.position = startPos;
        InteractablePickup interactable = instance.GetComponent<InteractablePickup>();
        toBeDestroyed.Add(interactable);
        return interactable;
    }

    private InteractablePickup InstantiateAndReturnInteractablePickup(GameObject obj)
    {
        var instance = Instantiate(obj);
        instance.GetComponent<InteractablePickup>().worker = this;
        return instance.GetComponent<InteractablePickup>();
    }

    /// <summary>
    /// Spawns a copy of the given object and flies it from that object's position into this
    /// worker's hand. With destroyItemOnComplete the copy is destroyed on arrival instead of being
    /// held, which Gather uses for a purely visual transfer.
    /// </summary>
    public void TransferAndPickupItem(GameObject pickedUpObject, Action onFinished, float scale = 1, Vector3 startPos = new Vector3(), bool destroyItemOnComplete = false)
    {
        var instance = InstantiateAndReturnInteractablePickup(pickedUpObject);
        toBeDestroyed.Add(instance);
        StartCoroutine(BezierCurveTransfer(instance, pickedUpObject.transform.position, onFinished, destroyItemOnComplete));
    }

    private void CloneInteractable(InteractablePickup newObject, float scale, InteractablePickup obj, Vector3 startPos = new Vector3())
    {
        // A zero startPos means "use the source object's position".
        newObject.transform.position = startPos == Vector3.zero ? obj.transform.position : startPos;
        newObject.name = obj.name;
        newObject.Name = obj.Name;
        newObject.scale = scale;
        newObject.color = obj.color;
        newObject.transform.localScale = obj.transform.localScale;
    }

    /// <summary>
    /// Four control points, with both inner ones raised 5 units, give a 3-point curve whose middle
    /// point is taken as the apex. The object then moves in two straight legs, start to apex and
    /// apex to hand.
    /// </summary>
    IEnumerator BezierCurveTransfer(InteractablePickup transferObject, Vector3 startPos, Action onFinished, bool destroyItemOnComplete = false)
    {
        Vector3[] bezierPoints = new Vector3[4]
        {
            startPos,
            Vector3.Lerp(startPos, pickupPos.position, 0.25f) + Vector3.up * 5f,
            Vector3.Lerp(pickupPos.position, startPos, 0.25f) + Vector3.up * 5f,
            pickupPos.position
        };

        Vector3[] newBezierPoints = new BezierCurve().CreateBezierCurvePoints(bezierPoints, 3);
        Vector3 highestPoint = newBezierPoints[1];

        float sendTimeT = 0;
        float velocity = 1;
        while (sendTimeT < 1)
        {
            // Speed ramps from 1 to 3 on the way up and back down to 1 on the way down. For
            // example, at 0.02 s per frame the first step gives t = 0.02 and velocity 1.04, so
            // each leg takes under a second.
            sendTimeT += velocity * Time.deltaTime;
            velocity = Mathf.Lerp(1f, 3f, sendTimeT);
            transferObject.transform.position = Vector3.Lerp(startPos, highestPoint, sendTimeT);
            yield return null;
        }

        sendTimeT = 0;
        while (sendTimeT < 1)
        {
            sendTimeT += velocity * Time.deltaTime;
            velocity = Mathf.Lerp(3f, 1f, sendTimeT);
            // The hand's position is read every frame, so the item tracks a receiver that moves
            // during the flight.
            transferObject.transform.position = Vector3.Lerp(highestPoint, pickupPos.position, sendTimeT);
            yield return null;
        }

        if (!destroyItemOnComplete)
        {
            PickedUpObject = transferObject;
        }
        else
        {
            Destroy(transferObject.gameObject);
        }
        onFinished?.Invoke();
    }
    private void NextIteration()
    {
        currentIteration += 1;
        // Reaching the end of the list, a runtime error or a finalize call all end the chain
        // silently.
        if (currentIteration >= controls.Count || runTimeError || mpiFinalized) return;
        var iteration = controls[currentIteration];

        if (iteration.type == Control.ControlType.Action)
        {
            new ActionInterpreter(iteration, this, interactables.ToArray(), () => NextIteration());
        }
        else if (iteration.type == Control.ControlType.Logic)
        {
            new LogicInterpreter(iteration, this, () => NextIteration(), (value) => ModifyIteration(value), lastIfSentenceFalse);
        }
        else if (iteration.type == Control.ControlType.MPI)
        {
            new MPIInterpreter(iteration, this, () => NextIteration());
        }
        // This is cleared after dispatch, so only the block dispatched right after a
        // ModifyIteration jump is told that the last if was false.
        lastIfSentenceFalse = false;
    }
    private void RootPrint(string text)
    {
        if (rank == root) print(text);
    }
    private void ModifyIteration(int modifiedIteration)
    {
        // One is subtracted because NextIteration adds one. For example, at index 2 with value 3
        // this sets 4, and NextIteration then runs index 5.
        currentIteration += modifiedIteration - 1;
        lastIfSentenceFalse = true;
        NextIteration();
    }

    public void RemovePickedUpItem(bool isThrowing = false, Action onFinished = null)
    {
        // Assumes an item is held. When throwing, onFinished runs only after the 0.4 s throw
        // animation.
        Destroy(PickedUpObject.gameObject);
        PickedUpObject = null;
        if (isThrowing)
        {
            StartCoroutine(ThrowIEnumerator(onFinished));
        }
        else
        {
            onFinished?.Invoke();
        }
    }

    public void Broadcast(Dictionary<Worker, Action> workers, Action onFinished)
    {
        StartCoroutine(BroadcastIEnumerator(workers, onFinished));
    }

    public IEnumerator BroadcastIEnumerator(Dictionary<Worker, Action> workers, Action onFinished)
    {
        // The sender throws first. The receivers' copies then start from the sender's still-held
        // item, which the sender keeps.
        yield return StartCoroutine(ThrowIEnumerator(null));

        foreach (var worker in workers)
        {
            worker.Key.TransferAndPickupItem(this.PickedUpObject.gameObject, worker.Value);
        }

        // The sender's callback fires right after launching the copies, not when they land.
        onFinished?.Invoke();
    }

    public void Scatter(Dictionary<Worker, Action> workers, Action onFinished)
    {
        // For example, with 4 workers the scale is 0.25, and the resource loaded is the item's
        // Name followed by "_0.250". Replace keeps a dot as the decimal separator under cultures
        // that use commas.
        float scale =  1f/Controlboard._instance.totalWorkers;
        GameObject valueObj = Resources.Load(PickedUpObject.Name + "_" + scale.ToString("F3").Replace(",", ".")) as GameObject;
        // The loaded resource itself is configured and used as the template for every copy.
        var scatterObject = valueObj.GetComponent<InteractablePickup>() != null ? valueObj.GetComponent<InteractablePickup>() : valueObj.AddComponent<InteractablePickup>();

        CloneInteractable(scatterObject, scale, PickedUpObject);
        StartCoroutine(ThrowIEnumerator(() =>
       {
           foreach (var worker in workers)
           {
               if (PickedUpObject is InteractablePickupWithChunks interactableWithChunks)
               {
                   // For chunked items, each receiver's piece takes the color set at index rank %
                   // 2.
                   scatterObject.splittedColors = interactableWithChunks.SplittedColors[worker.Key.rank % 2];
               }

               if (worker.Key != null)
                   worker.Key.TransferAndPickupItem(scatterObject.gameObject, worker.Value, scale, PickedUpObject.transform.position);
           }
           if (PickedUpObject is InteractablePickupWithChunks interactablePickupWithChunks)
           {
               scatterObject.splittedColors = interactablePickupWithChunks.SplittedColors[rank % 2];
           }
           // After scattering, the sender swaps its whole item for its own scaled piece, colored
           // by its own rank parity.
           RemovePickedUpItem(false);
           InstantiateAndPickupInteractable(scatterObject.gameObject);
           onFinished?.Invoke();
       }));
    }

    public void Gather(Dictionary<Worker, Action> workers, Action onFinished, string objectToReceive, string color)
    {
        // The gathered result is built up front, colored, and handed to Catch later.
        gatherObject = Instantiate(Resources.Load(objectToReceive)) as GameObject;
        gatherObject.GetComponent<InteractablePickup>().color = color;
        foreach (var worker in workers)
        {
            GameObject senderObject = worker.Key.PickedUpObject.gameObject;
            // Each sender throws. Then this worker spawns a copy that flies to itself and is
            // destroyed on arrival, and the sender loses its item.
            StartCoroutine(worker.Key.ThrowIEnumerator(() =>
            {
                TransferAndPickupItem(senderObject, null, 1, Vector3.zero, true);
                worker.Key.RemovePickedUpItem(false);
            }));
            // The sender's callback runs immediately, before its throw finishes.
            worker.Value?.Invoke();
        }
        RemovePickedUpItem(false);
        // The root drops its own item, then after Catch's 1.25 s delay it holds a fresh copy of
        // the gathered object.
        StartCoroutine(Catch(gatherObject, () =>
        {
            onFinished?.Invoke();
        }));
    }

    /// <summary>
    /// Swaps held items between the first and last entries. Both copies are spawned before either
    /// original is removed, so each copy starts from a still-held item. An empty dictionary gives
    /// null keys and throws; a single entry swaps a worker with itself.
    /// </summary>
    public void SendRecv(Dictionary<Worker, Action> workers)
    {
        KeyValuePair<Worker, Action> firstWorker = workers.FirstOrDefault();
        KeyValuePair<Worker, Action> lastWorker = workers.LastOrDefault();

        firstWorker.Key.TransferAndPickupItem(lastWorker.Key.PickedUpObject.gameObject, firstWorker.Value, lastWorker.Key.PickedUpObject.scale);
        lastWorker.Key.TransferAndPickupItem(firstWorker.Key.PickedUpObject.gameObject, lastWorker.Value, firstWorker.Key.PickedUpObject.scale);

        firstWorker.Key.RemovePickedUpItem(true);
        lastWorker.Key.RemovePickedUpItem(true);
    }

    private IEnumerator ThrowIEnumerator(Action onFinished = null)
    {
        Animate("Throw");
        yield return new WaitForSeconds(0.4f);
        Animate("Idle");
        onFinished?.Invoke();
    }

    IEnumerator Catch(GameObject catchObject, Action onFinished)
    {
        // The delay lets the incoming visual transfers land before the gathered item appears.
        yield return new WaitForSeconds(1.25f);
        InstantiateAndPickupInteractable(catchObject);
        Destroy(catchObject);
        onFinished?.Invoke();
    }
    public void Disassemble(Action onFinished)
    {
        // The held item must have at least two children. Components are added to them before the
        // parent is destroyed; Unity defers Destroy to the end of the frame, so the Instantiate
        // calls below still copy them.
        var droppedPart = PickedUpObject.transform.GetChild(0).gameObject;
        var heldPart = PickedUpObject.transform.GetChild(1).gameObject;
        var droppedPickup = droppedPart.AddComponent<InteractablePickup>();
        var heldPickup = heldPart.AddComponent<InteractablePickup>();
        droppedPickup.partIndex = 0;
        heldPickup.partIndex = 0;
        droppedPickup.Name = droppedPart.name;
        heldPickup.Name = heldPart.name;
        droppedPickup.color = PickedUpObject.splittedColors[0];
        heldPickup.color = PickedUpObject.splittedColors[1];

        StartCoroutine(AnimatePickup());
        RemovePickedUpItem(false);
        // Child 0 is dropped 0.25 units in front of the model at height 0.07 and registered in
        // interactables so later action blocks can find it. Child 1 goes into the hand.
        var droppedInstance = InstantiateInteractable(droppedPart, new Vector3(model.position.x, 0.07f, model.position.z) + model.forward * 0.25f);
        InstantiateAndPickupInteractable(heldPart);

        interactables.Add(droppedInstance);
        onFinished?.Invoke();
    }

    public void Assemble(InteractablePickup assembleWith, Action onFinished)
    {
        RemovePickedUpItem(false);
        StartCoroutine(AnimatePickup());

        GameObject cube = Resources.Load("Cube_0.125") as GameObject;
        // The loaded resource is edited so that both halves of the new cube take assembleWith's
        // color.
        cube.GetComponent<InteractablePickup>().splittedColors = new string[2] { assembleWith.color, assembleWith.color };

        var pickup = InstantiateAndReturnInteractablePickup(cube);
        pickup.color = assembleWith.color;
        PickupItem(pickup);
        // The partner item is consumed, leaving only the newly spawned cube in the hand.
        Destroy(assembleWith.gameObject);
        onFinished?.Invoke();
    }

    public IEnumerator AnimatePickup()
    {
        Animate("Pickup");
        yield return new WaitForSeconds(0.35f);
        Animate("Idle");
    }

    public void Dispose()
    {
        animator.Play("Idle");
        // Setting isStopped makes any running Move coroutine exit without continuing the chain.
        isStopped = true;
        StopAllCoroutines();
        runTimeError = false;
        moveTween.Kill();
        rotTween.Kill();
        model.position = initialStartPos;
        model.rotation = initialRotation;
        mpiFinalized = false;
        mpiInitialized = false;
        rankInitialized = false;
        PickedUpObject = null;
        currentIteration = -1;

        // The MPIInterpreter handlers are static and shared by all workers, so only the root
        // worker clears them.
        if (rank == root)
        {
            MPIInterpreter.sendAndReceiveHandler.Clear();
            MPIInterpreter.broadcastHandler = null;
            MPIInterpreter.scatterHandler = null;
            MPIInterpreter.numberOfFinalizedWorkers = 0;
            MPIInterpreter.gatherHandler = null;
            MPIInterpreter.sendRecvHandler.Clear();
        }

        controls.Clear();
        foreach (var item in toBeDestroyed)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        toBeDestroyed.Clear();

        interactables.Clear();
        foreach (Interactable interactable in mainInteractables)
        {
            // The templates hidden by Play are shown again for the next run.
            interactable.gameObject.SetActive(true);
        }
    }
}
