/*
 * Runs a timed NPC task in which a character mounts a prop and wanders town until the task ends.
 * Setup subscribes to the park controller's task-finished event and to the walker's
 * destination-reached override, spawns props and an effect, then starts TaskCR. TaskCR plays the
 * get-on animation, keeps the stay-on animation running and loops through SetDestination, waits
 * for arrival, then idles for a random delay. When OnTaskFinished sets stopAndDestroyTask, the
 * loops exit, the get-off animation plays to its end and Destroy restores the character and
 * removes everything spawned.
 */
using UnityEngine;
using System.Collections;
using System;

public class CharacterTask_MoveAroundTownOnVehicle : MonoBehaviour
{
  public bool debug;
  public bool runningEnabled;

  /// <summary>
  /// Element 0 is both the lower bound of the travel distance and the minimum spread required from
  /// the previous stop; element 1 is the upper bound.
  /// </summary>
  [Range(3, 80)]
  public float[] newPositionDistanceRange = new float[] { 6, 30 };
  /// <summary>
  /// Seconds to idle at each stop, picked between the two elements; one element gives a fixed wait,
  /// an empty array gives none.
  /// </summary>
  [Range(0, 60)]
  public float[] newPositionDelay = new float[] { 3, 6 };
  public float propCreateDelay;
  public GameObject propPrefab;
  public Vector3 propLocalPosition = Vector3.zero;
  public Vector3 propLocalEuler = Vector3.zero;
  public Vector3 propLocalScale = Vector3.one;

  public float prop2CreateDelay;
  public GameObject prop2Prefab;
  public Vector3 prop2LocalPosition = Vector3.zero;
  public Vector3 prop2LocalEuler = Vector3.zero;
  public Vector3 prop2LocalScale = Vector3.one;

  public float effectCreateDelay;
  public GameObject effectPrefab;
  public Vector3 effectLocalPosition = Vector3.zero;
  public Vector3 effectLocalEuler = Vector3.zero;
  public Vector3 effectLocalScale = Vector3.one;

  public ddAnimData getOnPropAnim;
  public ddAnimData stayOnPropAnim;
  public ddAnimData getOffPropAnim;

  internal TaskData taskData;
  internal ddCharacter Char;
  internal ParkWalkerScript npcWalkScript;

  SerializableSortedStrings parameters;
  GameObject prop;
  GameObject prop2;
  GameObject effect;
  Vector3 target, oldTarget;
  bool reachedDestination, stopAndDestroyTask;
    
  public virtual void Setup(TaskData task)
  {
    MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;

    taskData = task;
    parameters = task.prefabParameters;
    Char = task.ddChar;
    Char.SetState(ddCharState.DoingTask);
    npcWalkScript = Char.npcWalkScript;
    npcWalkScript.OnDestinationReachedOverrideBehavior += OnDestinationReachedOverrideBehavior;
    npcWalkScript.SetRunningEnabled(runningEnabled);
    // Seeds the previous stop with the start position, so the first destination is also pushed
    // away from where the character starts.
    oldTarget = npcWalkScript.transform.position;

    SpawnPropsAndFx();
    StartCoroutine(TaskCR());
  }

  void SpawnPropsAndFx()
  {
    // The first prop goes on PROP_NODE and is handed to all three animations only when all three
    // are assigned; the effect below needs no node and hangs off the character root.
    if (propPrefab) {
      this.InvokeOBMELIA(propCreateDelay, delegate {
        var propNode = Char.FindRecursive("PROP_NODE");
        if (propNode) {
          prop = Instantiate(propPrefab) as GameObject;
          prop.transform.ParentTo(propNode, true);
          prop.transform.localScale = propLocalScale;
          prop.transform.localPosition = propLocalPosition;
          prop.transform.localEulerAngles = propLocalEuler;
          if (getOnPropAnim != null && getOffPropAnim != null && stayOnPropAnim != null) {
            getOnPropAnim.MainProp = prop;
            getOnPropAnim.MainPropPosition = propLocalPosition;
            stayOnPropAnim.MainProp = prop;
            stayOnPropAnim.MainPropPosition = propLocalPosition;
            getOffPropAnim.MainProp = prop;
            getOffPropAnim.MainPropPosition = propLocalPosition;
          }
        }
        else Debug.LogError("Missing PROP_NODE on " + Char.name, Char);
      });
    }
    if (prop2Prefab) {
      this.InvokeOBMELIA(prop2CreateDelay, delegate {
        var propNode = Char.FindRecursive("PROP_NODE2");
        if (propNode) {
          prop2 = Instantiate(prop2Prefab) as GameObject;
          prop2.transform.ParentTo(propNode, true);
          prop2.transform.localScale = prop2LocalScale;
          prop2.transform.localPosition = prop2LocalPosition;
          prop2.transform.localEulerAngles = prop2LocalEuler;
        }
        else Debug.LogError("Missing PROP_NODE2 on " + Char.name, Char);
      });
    }
    if (effectPrefab != null) {
      this.InvokeOBMELIA(effectCreateDelay, delegate {
        effect = Instantiate(effectPrefab) as GameObject;
        effect.transform.ParentTo(Char.transform, true);
        effect.transform.localScale = effectLocalScale;
        effect.transform.localPosition = effectLocalPosition;
        effect.transform.localEulerAngles = effectLocalEuler;
      });
    }
  }

  protected virtual void OnTaskFinished(TaskData task)
  {
    // The event fires for every task, so only this task's own data triggers shutdown. Unhooking
    // both handlers here stops later arrivals or finishes from reaching this component, and the
    // flag is polled by TaskCR.
    if (task == taskData) {
      MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
      npcWalkScript.OnDestinationReachedOverrideBehavior -= OnDestinationReachedOverrideBehavior;
      stopAndDestroyTask = true;
    }
  }

  /// <summary>
  /// Called only at the end of TaskCR, after the get-off animation. Destroy(prop) and the like
  /// resolve to Unity's Object.Destroy overload, not to this parameterless method.
  /// </summary>
  void Destroy()
  {
    // first set stuff back to how it was for this characer.
    Debug.LogError("DEVLOG==Bug Task Finished.");
    Char.SetState(ddCharState.Idle);
    // Hands animation control back to the walker, which SetDestination switched off.
    npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleNotHome, new SerializableSortedStrings("Animation Control Enabled", true.ToString()));
    npcWalkScript.SetRunningEnabled(false);
    Debug.LogError("DEVLOG==Bug Task Destroying Prop: " + (prop != null ? prop.name : "Null"));
   
    if (prop) {
      Debug.LogError("DEVLOG==Bug Task Prop destroyed: " + prop.name);
      Destroy(prop);
    }
      
    Debug.LogError("DEVLOG==Bug Task Destroying Prop2: " + (prop2 != null ? prop2.name : "Null"));
    
    if (prop2) {
      Debug.LogError("DEVLOG==Bug Task Prop2 destroyed: " + prop2.name);
      Destroy(prop2);
    }
      
    
    if (effect) Destroy(effect);
    if (gameObject) Destroy(gameObject);
  }

  IEnumerator TaskCR()
  {
    // Waits for the get-on animation to finish before wandering starts.
    yield return StartCoroutine(npcWalkScript.PlayAnimCR(getOnPropAnim, stopCond: () => {
      if (stopAndDestroyTask) return true;
      return false;
    }));

    // Not awaited, so the stay-on animation runs alongside the wander loop until the stop flag
    // ends it.
    StartCoroutine(npcWalkScript.PlayAnimCR(stayOnPropAnim, stopCond: () => {
      if (stopAndDestroyTask) return true;
      return false;
    }));

    while (!stopAndDestroyTask) {
      SetDestination();
      // reachedDestination is set only by the walker's arrival callback; until then the loop
      // checks the stop flag once a frame.
      while (!reachedDestination) {
        if (stopAndDestroyTask) break;
        yield return 0;
      }
      if (stopAndDestroyTask) break;
      // wait at target until next destination
      float nextDestinationDelay = 0;
      if (newPositionDelay.Length > 0) {
        if (newPositionDelay.Length > 1) nextDestinationDelay = UnityEngine.Random.Range(newPositionDelay[0], newPositionDelay[1]);
        else nextDestinationDelay = newPositionDelay[0];
      }
      // set state to standing around idle not home
      if (nextDestinationDelay > 0) {
        npcWalkScript.SetState(ParkWalkerScript.WalkerState.LongTermIdleNotHome);
        // Counts the delay down by frame time, e.g. 4.5 s at 60 fps takes about 270 frames,
        // leaving early on the stop flag.
        while ((nextDestinationDelay -= Time.deltaTime) > 0) {
          if (stopAndDestroyTask) break;
          yield return 0;
        }
      }
      yield return 0;
    }
    // Restores animation control before the final get-off animation, which has no stop condition
    // and always plays to completion.
    npcWalkScript.hasAnimationControl = true;
    yield return StartCoroutine(npcWalkScript.PlayAnimCR(getOffPropAnim));
    Destroy();
  }

  void SetDestination()
  {
    reachedDestination = false;
    // pick a random destination based on a specific range
    float range = 3;
    float distance = 3;
    // With the default {6, 30}, range becomes 6 and distance a random value from 6 to 30.
    if (newPositionDistanceRange.Length > 0) {
      range = newPositionDistanceRange[0];
      if (newPositionDistanceRange.Length > 1) distance = UnityEngine.Random.Range(newPositionDistanceRange[0], newPositionDistanceRange[1]);
      else distance = newPositionDistanceRange[0];
    }
    // --count allows at most two samples: 3→2 and 2→1 run, 1→0 stops. If both nodes fall within
    // range of the previous stop, the second is kept anyway.
    int count = 3;
    var node = default(Pathfinding.Node);
    while (--count > 0 && (node == null || Vector3.Distance(node.position, oldTarget) < range)) {
      // A normalized random direction scaled to distance, laid flat on the XZ plane and snapped to
      // the nearest pathfinding node.
      var pos = UnityEngine.Random.insideUnitCircle.normalized * distance;
      node = npcWalkScript.AstarScript.GetClosestNode(Char.transform.position + new Vector3(pos.x, 0, pos.y));
    }
    // The next pick keeps its spread from this stop, where the visitor will then stand.
    oldTarget = node.position;
    target = node.position;
    // Sends the walker to the node with its own animation control off, so the stay-on animation
    // keeps playing while it moves.
    npcWalkScript.SetState(ParkWalkerScript.WalkerState.GoToBuilding, new SerializableSortedStrings(
      "Destination", target.Serialize(),
      "Animation Control Enabled", false.ToString()
    ));
  }

  bool OnDestinationReachedOverrideBehavior()
  {
    // Frees TaskCR's arrival wait; the true result is returned on every arrival.
    reachedDestination = true;
    return true;
  }

}
