using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Pathfinding;
using System.Linq;

public class CharacterTask_WalkSomewhereThenTaskLoop : MonoBehaviour {

    public bool debug;
    public bool runningEnabled;
    public string attachPointAnimationClipToPlay;
    public string propToPlayAnimationOn;
    public float propCreateDelay;
    public GameObject propPrefab;
    public TaskEmoteSelectionType emoteSelectionType;
    public ddAnimData onArrivedData;
    public ddAnimData loopData;
    public ddAnimData[] emoteData;
    
    //Automatically referenced
    [HideInInspector]
    internal ddAnimData currentAnimData;
    
    internal TaskData taskData;
    internal ddCharacter Char;
    internal ParkWalkerScript npcWalkScript;
    private SerializableSortedStrings parameters;
    private GameObject prop;
    private Decoration destinationDec;
    private Transform destinationTrans;

    public Action OnDestinationReached;

    //-- Effect follows attach position
    public float effectCreateDelay;
    public GameObject effectPrefab;
    public Vector3 propLocalPosition = Vector3.zero;
    public Vector3 propLocalEuler = Vector3.zero;
    public Vector3 propLocalScale = Vector3.one;
    public Vector3 effectLocalPosition = Vector3.zero;
    public Vector3 effectLocalEuler = Vector3.zero;
    public Vector3 effectLocalScale = Vector3.one;
    private GameObject effect;
    public bool animatedProp;

    private Vector3 OriginalPropPosition;

    private bool doSmokeVanishFxIfNeeded = true; //Do the flair after the intro screen if necessary.

    public virtual void Setup(TaskData task) {
        MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;
        MainControlScript.parkSceneController.OnTaskCollectedCallback += OnTaskCollected;

        taskData = task;
        parameters = task.prefabParameters;
        Char = task.ddChar;
        Char.SetState(ddCharState.DoingTask, null);
        npcWalkScript = Char.npcWalkScript;

        npcWalkScript.OnDestinationReachedOverrideBehavior += OnDestinationReachedOverrideBehavior;
        npcWalkScript.SetRunningEnabled(runningEnabled);
        npcWalkScript.AstarScript.maxTimeStuck = .5f;
        npcWalkScript.AstarScript.allowUpdateStuck = true;
        movingToDestination = true;

        string destinationID = parameters["Destination"];
        string attachPoint = parameters["Attach Point"];

        Decoration tempDest = null; //fallback
        Decoration d;

        var orderedDecList = MainControlScript.Instance.decorations.Select(decor =>
            new { decor, concession = decor.sceneObject ? decor.sceneObject.GetComponent<ConcessionScript>() : null })
            .Where(a => a.decor.toolId == destinationID && (a.concession == null || !a.concession.concessionData.underConstruction)).Select(a=> a.decor).ToList(); //last parameter - if has concession, make sure it's done initial build

        // Ordered by a random key drawn once per decoration, so the order is shuffled rather than
        // sorted, spreading visitors across matching decorations.
        orderedDecList = orderedDecList.OrderBy(decor => UnityEngine.Random.value).ToList();

        d = null;
        for (int decIdx = 0; decIdx < orderedDecList.Count; decIdx++) {
            d = orderedDecList[decIdx];
            if (d == null || d.sceneObject == null)
                continue;

            // Every visited decoration overwrites the fallback, so when no decoration has a free
            // attach point the last one with a scene object is used, not the first.
            tempDest = d; //0th destination acts as a fallback if the full destination isn't found.

            // Only leaf nodes count as free: once a visitor is parented under a task location it
            // has a child and drops out of this search.
            List<Transform> attachList = d.sceneObject.GetComponentsInChildren<Transform>(true)
                .Where(child => child.name == ("TaskLocation-" + attachPoint) && child.childCount == 0)
                .ToList();

            if (attachList != null && attachList.Count > 0) {
                destinationDec = d;
                destinationTrans = attachList[UnityEngine.Random.Range(0, attachList.Count)];
                // The "*" prefix makes the name stop matching "TaskLocation-" + attachPoint, so a
                // second visitor cannot pick the same spot before this one arrives; it is stripped
                // again on arrival or when the task ends.
                if (destinationTrans.name != "TaskLocation-AttachPointsFull")
                    destinationTrans.name = ("*" + destinationTrans.name); //mark as destination
                             
                StartCoroutine(TimeOutCheckForDestinationReached());
                break; //once destination found
            }
        }
        

        // tempDest is set whenever destinationDec is, so this only fires when no matching
        // decoration has a scene object.
        if (destinationDec == null && tempDest == null) {
            Debug.LogError("Could not find a valid location for " + Char.name + " task. parameters =\n" + parameters + "\ndata\n" + taskData.data, Char);
            Destroy();
            return;
        }
        
        //if attach point destination is full, then fallback to using the "AttachPointsFull" if nothing to attach
        if (destinationDec == null) {
            destinationDec = tempDest;
            destinationTrans = destinationDec.sceneObject.transform.FindRecursive("TaskLocation-AttachPointsFull");
            if (destinationTrans == null) {
                // A created fallback node sits at the decoration origin and is inactive, so the
                // finish check treats it as disposable and no effect stays parented under a hidden
                // node.
                destinationTrans = new GameObject("TaskLocation-AttachPointsFull").transform;
                destinationTrans.parent = destinationDec.sceneObject.transform;
                destinationTrans.localPosition = Vector3.zero;
                destinationTrans.SetActive(false);
            }
        }

        taskData.attachedToDecoration = destinationDec; //so that noteboards know that any of this task are done at this loc
        npcWalkScript.SetState(ParkWalkerScript.WalkerState.GoToBuilding, new SerializableSortedStrings("Destination", destinationTrans.position.Serialize()), null);

        // If the loading screen is still shown or was hidden under 3 seconds ago, arrival is
        // forced immediately with no smoke, so visitors appear already in place.
        if (LoadingScreenScript.m != null || Time.realtimeSinceStartup - LoadingScreenScript.timeAtLoadingScreenHidden < 3f) { //if showing loading screen or still within 3 seconds of loading screen hiding, do not do fade away flair
            doSmokeVanishFxIfNeeded = false; //don't perform this
            OnDestinationReachedOverrideBehavior(); //instead, just zip them right over to their destination
        }
    }

    protected virtual void OnTaskFinished(TaskData task) {
        if (task == taskData) {
            //Destroy if character is no longer present OR destroyable by object being destroyed/removed.
            if (!destinationTrans || !destinationTrans.gameObject.activeSelf || !Char.modelActive || destinationTrans.name.Contains("AttachPointsFull")) {
                if (animatedProp && destinationDec.sceneObject) {
                    Transform parent = destinationDec.sceneObject.transform;
                    Transform attachedObject = parent.FindRecursive(propToPlayAnimationOn);
                    var animationClip = attachedObject && attachedObject.animation ? attachedObject.animation.GetClip(attachPointAnimationClipToPlay) : null;
                    // Number of whole clip lengths the prop animation has run, at least 1; for
                    // example time 5.2 with length 2 gives 3, so the remaining wait is 6 - 5.2 =
                    // 0.8 seconds.
                    var timesToPlay = animationClip ? Mathf.CeilToInt(attachedObject.animation[attachPointAnimationClipToPlay].time / animationClip.length) : 1;
                    if (timesToPlay <= 1) timesToPlay = 1;
                    // If the clip is missing or not playing, nothing is destroyed here and cleanup
                    // waits for collection.
                    if (animationClip && attachedObject.animation.IsPlaying(attachPointAnimationClipToPlay)) {
                        Debug.LogError("Time: " + (attachedObject.animation[attachPointAnimationClipToPlay].time / timesToPlay)   + " Clip length: "+ animationClip.length + " Times: " + timesToPlay);
                        // Within 0.05 seconds of the loop boundary, destroying now is close enough
                        // that the prop cut is not visible.
                        if (attachedObject.animation[attachPointAnimationClipToPlay].time / timesToPlay >= animationClip.length - 0.05f) //Test to see if the animation is almost finished, close enough to seamlessly destroy
                        {
                            Debug.LogError("Destroy immediately");
                            Destroy();
                        }
                        else
                        {
                            Debug.LogError("Destroy with Invoke");
                            // Delays destruction until the current loop of the prop animation
                            // completes so it stops at its rest pose.
                            Invoke("Destroy", (animationClip.length * timesToPlay) - attachedObject.animation[attachPointAnimationClipToPlay].time);
                        }
                    }
                } else {
                    Destroy();
                }
            }
        }
    }
    protected virtual void OnTaskCollected(TaskData task) {
        if (task == taskData)
            Destroy();
    }
    /// <summary>
    /// Both handlers are unsubscribed first so a finish and a collect for the same task cannot run
    /// cleanup twice.
    /// </summary>
    private void Destroy() {
        MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
        MainControlScript.parkSceneController.OnTaskCollectedCallback -= OnTaskCollected;

        Char.transform.parent = null;
        // Snapping to the nearest graph node after unparenting keeps the walker on the pathfinding
        // grid when it resumes.
        Node n = npcWalkScript.AstarScript.GetClosestNode(Char.transform.position);
        Char.transform.position = n.position;
        
        Char.SetModelActive(true);
        Char.SetState(ddCharState.Idle, null);

        npcWalkScript.OnDestinationReachedOverrideBehavior -= OnDestinationReachedOverrideBehavior;
        npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleNotHome, null, null);
        npcWalkScript.SetRunningEnabled(false);
        // Restores the longer stuck timeout that Setup shortened to 0.5 seconds for the walk.
        npcWalkScript.AstarScript.maxTimeStuck = 5f;
        npcWalkScript.AstarScript.allowUpdateStuck = true;
        if (destinationTrans)
            destinationTrans.name = destinationTrans.name.Replace("*", string.Empty); //free a spot still marked as destination

        //Clean up animation
        if (destinationDec != null && destinationDec.sceneObject != null) {
            Transform parent = destinationDec.sceneObject.transform;
            Transform attachedObject = parent.FindRecursive(propToPlayAnimationOn);
            if (!string.IsNullOrEmpty(attachPointAnimationClipToPlay) && attachedObject && attachedObject.animation && attachedObject.animation.IsPlaying(attachPointAnimationClipToPlay)) {
                attachedObject.animation.Stop(attachPointAnimationClipToPlay);
                // The prop is returned to the local position recorded in TaskLoopCR, since the
                // clip may have moved it.
                attachedObject.transform.localPosition = OriginalPropPosition;
            }
        }
        
        if (prop) {
            Destroy(prop);
        }
        if (effect) {
            Destroy(effect);
        }
        if (gameObject) {
            Destroy(gameObject);
        }
    }

    bool movingToDestination;
    bool OnDestinationReachedOverrideBehavior() {
        // Arrival can be triggered by the walker, the timeout check and Setup; the flag makes only
        // the first one run the arrival coroutine.
        if (!movingToDestination) return true;
        movingToDestination = false;

        StartCoroutine(OnDestinationReachedCR());
        return true;
    }
    IEnumerator OnDestinationReachedCR() {
        if (OnDestinationReached != null)
            OnDestinationReached();

        Transform propNode = Char.FindRecursive("PROP_NODE");
        float distToDest = destinationTrans.Distance(npcWalkScript.transform.position);
        float retryTimer = 1f;

        //--Teleport a character halfway through if they're not close enough to the mark (handles characters getting stuck on long walks)
        AstarAIScript ai = npcWalkScript.AstarScript;
        Node closestNodeToDestination = npcWalkScript.AstarScript.GetClosestNode(destinationTrans.position);
        float closestNodeDistToAttachPoint = destinationTrans.Distance(closestNodeToDestination.position);
        if (LoadingScreenScript.m == null) {
            float maxDistToTeleportIntoAttachPoint = 6f;
            // Teleports with smoke when the walker is not on the node nearest the spot or that
            // node lies more than 6 units away.
            if (npcWalkScript.currentNode.position != closestNodeToDestination.position || closestNodeDistToAttachPoint > maxDistToTeleportIntoAttachPoint) {
                GameObject smoke = Res.Load("Character Vanish with Smoke");
                smoke.transform.position = npcWalkScript.transform.position;
                npcWalkScript.SetState(ParkWalkerScript.WalkerState.LongTermIdleNotHome, null, null);
                float oldSpeed = npcWalkScript.AstarScript.currentSpeedSmooth;
                // Speed is zeroed during the vanish so the walker does not drift between the two
                // smoke effects; it is restored afterwards.
                npcWalkScript.AstarScript.currentSpeedSmooth = npcWalkScript.AstarScript.speed = 0f;
                yield return new WaitForSeconds(1f);
                Vector3 pos = destinationTrans.position;

                //--Teleport a character to inside the destination node if the destination is far away to avoid smokescreen
                if (closestNodeDistToAttachPoint < maxDistToTeleportIntoAttachPoint)
                    pos = closestNodeToDestination.position;

                GameObject smoke2 = Res.Load("Character Vanish with Smoke");
                smoke2.transform.position = pos;
                yield return new WaitForSeconds(.5f);
                npcWalkScript.transform.position = pos;
                yield return new WaitForSeconds(.5f);
                npcWalkScript.SetState(ParkWalkerScript.WalkerState.GoToBuilding, null, null);
                npcWalkScript.AstarScript.currentSpeedSmooth = npcWalkScript.AstarScript.speed = oldSpeed;

            }

            //Retry - if not at position, manually move the character over.
            distToDest = destinationTrans.Distance(npcWalkScript.transform.position);
            if (distToDest > 0.1f) {
                // The manual slide takes distance over run speed, for example 3 units at run speed
                // 6 takes 0.5 seconds.
                float timeToGetToDest = distToDest / npcWalkScript.runSpeed;

                Vector3 startPos = npcWalkScript.transform.position;
                float timer = 0f;
                while ((timer += Time.deltaTime) < timeToGetToDest) {
                    // Set every frame because other code may re-enable it while the slide runs.
                    npcWalkScript.AstarScript.allowUpdateStuck = false; //Don't reset the stuck counter if you're supposed to be standing.

                    Vector3 fwd = npcWalkScript.transform.forward;

                    Vector3 targetPos = destinationTrans.position;

                    //Rotate character to face the direction they're travelling
                    Vector3 targFwd = (targetPos - npcWalkScript.transform.position).normalized;
                    // Flattening keeps the character upright when the spot is higher or lower than
                    // the walker.
                    targFwd.y = 0f;
                    npcWalkScript.transform.forward = targFwd;

                    //Perform the movement
                    npcWalkScript.transform.position = Vector3.Lerp(startPos, targetPos, Mathf.Clamp01(timer / timeToGetToDest));
                    yield return 0;
                }
            }
        }
        

        // A leaf spot is attachable unless it is the shared "AttachPointsFull" node, which is only
        // used when the prop is animated.
        if (destinationTrans && destinationTrans.childCount == 0
            && ((animatedProp && destinationTrans.name.Contains("AttachPointsFull"))
                || !destinationTrans.name.Contains("AttachPointsFull"))) { //can only attach if either A) Animating the prop or B) They're not a leaf (i.e., "Full" marked object)

            if (destinationTrans.name.Contains("AttachPointsFull")) {
                // At the shared full spot the character is hidden while the task runs, since
                // several visitors can share that node.
                if (taskData.inProgress)
                    Char.SetModelActive(false);
                else {
                    Destroy(); //kill em' wherever they stand. They managed to get here, so just row with it.
                    yield break;
                }
            }

            destinationTrans.name = destinationTrans.name.Replace("*", string.Empty); //display the fixed object

            StartCoroutine(TaskLoopCR());
            //Create a prop
            if (propPrefab && propNode) {
                // Delayed prop creation lets it appear in sync with the arrival animation; the
                // prop follows the character's PROP_NODE.
                this.InvokeOBMELIA(propCreateDelay, delegate {
                    prop = Instantiate(propPrefab) as GameObject;
                    prop.transform.ParentTo(propNode);
                    prop.transform.localScale = propLocalScale;
                    prop.transform.localPosition = propLocalPosition;
                    prop.transform.localEulerAngles = propLocalEuler;
                });
            }
        }

        else {
            // Skipped when arrival was forced during the loading screen, so no teleport effect
            // shows for visitors placed at load.
            if (doSmokeVanishFxIfNeeded) { //only do this if they didn't throw up the interface before destination is reached. Don't want to show the "teleport magically" fx if they did that!
                GameObject smoke = Res.Load("Character Vanish with Smoke");
                smoke.transform.position = Char.transform.position;
                npcWalkScript.SetState(ParkWalkerScript.WalkerState.LongTermIdleNotHome, null, null);
                npcWalkScript.AstarScript.currentSpeedSmooth = npcWalkScript.AstarScript.speed = 0f;
                yield return new WaitForSeconds(1f);
            }
            if (taskData.inProgress)
                Char.SetModelActive(false);
            else {
                Destroy(); //kill em' wherever they stand. They managed to get here, so just row with it.
                yield break;
            }
        }

        //Attach to destination point
        npcWalkScript.transform.parent = destinationTrans;
        npcWalkScript.transform.localPosition = Vector3.zero;
        npcWalkScript.transform.localRotation = Quaternion.identity;
        npcWalkScript.AstarScript.movementEnabled = false;
        npcWalkScript.AstarScript.rotationEnabled = false;

        if (debug)
            Debug.Log(string.Format("{0}\t{1} just attached to {2}. activeInHeirarchy {3}, model visisble {4}", Time.realtimeSinceStartup, npcWalkScript.name, destinationTrans.name, npcWalkScript.gameObject.activeInHierarchy, npcWalkScript.model.gameObject.activeInHierarchy), destinationTrans);


        //---Instantiate optional effect, e.g., light bulbs continuously sparkling for doing X task in Y location
        if (effectPrefab != null) {
            this.InvokeOBMELIA(effectCreateDelay, delegate {
                effect = Instantiate(effectPrefab) as GameObject;
                effect.transform.ParentTo(destinationTrans);
                effect.transform.localScale = effectLocalScale;
                effect.transform.localPosition = effectLocalPosition;
                effect.transform.localEulerAngles = effectLocalEuler;

                // If the spot is inactive the effect is moved to its parent so it still renders.
                if (!destinationTrans.gameObject.activeSelf)
                    effect.transform.parent = destinationTrans.parent;
            });
        }

        if (!propNode)
            Debug.LogError("missing PROP_NODE on " + Char.name, Char);
    }

    //--Demos looping through emotes
    int emoteDataIdx = 0;
    IEnumerator TaskLoopCR() {

        //--Plays an animation on whatever is being animated
        Transform tr = destinationDec.sceneObject.transform;
        Transform attachedObject = tr.FindRecursive(propToPlayAnimationOn);

        if (attachedObject) {
            OriginalPropPosition = attachedObject.transform.localPosition;
        }
        if (!string.IsNullOrEmpty(attachPointAnimationClipToPlay) && attachedObject && attachedObject.animation) {
            if (!attachedObject.animation.Play(attachPointAnimationClipToPlay))
                Debug.LogError(string.Format("Could not play animation {0} on {1}", attachPointAnimationClipToPlay, destinationTrans.name), destinationTrans);
        }

        //--On arrived animation
        yield return GameUtil.surrogateMono.StartCoroutine(npcWalkScript.PlayAnimCR(onArrivedData));

        //--Loop anim
        while (true) {
            // Each loop plays the loop animation and then, if any exist, one emote; this only ends
            // when the object is destroyed.
            yield return GameUtil.surrogateMono.StartCoroutine(npcWalkScript.PlayAnimCR(loopData));

            if (emoteData.Length > 0) {
                ddAnimData emoteToDo = null;
                switch (emoteSelectionType) {
                    case TaskEmoteSelectionType.random:
                        emoteToDo = emoteData[UnityEngine.Random.Range(0, emoteData.Length)];
                        break;
                    case TaskEmoteSelectionType.cycle:
                        // Index wraps back to 0 after the last emote, so with three emotes the
                        // order is 0, 1, 2, 0.
                        if (emoteDataIdx >= emoteData.Length)
                            emoteDataIdx = 0;

                        emoteToDo = emoteData[emoteDataIdx];
                        emoteDataIdx++;

                        break;
                }

                yield return GameUtil.surrogateMono.StartCoroutine(npcWalkScript.PlayAnimCR(emoteToDo));
            }
            yield return 0;
        }
    }

    IEnumerator TimeOutCheckForDestinationReached() {
        float maxIdleTime = 7f;
        float idleTimer = 0f;
        while (movingToDestination) {
            // Only near-standstill time counts; any movement at or above 0.05 normalized speed
            // resets the 7 second timeout.
            if (Char.model.SpeedNormalized < .05f) {
                if ((idleTimer += Time.deltaTime) > maxIdleTime) {
                    Debug.LogError(Time.realtimeSinceStartup + "\tCharacter " + Char.name + " has timed out on reaching destination for task\n" + taskData.data, Char);
                    OnDestinationReachedOverrideBehavior();
                    break;
                }
            } else {
                idleTimer = 0f;
            }
            yield return null;
        }
    }
}
