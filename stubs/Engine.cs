// Stand-in for the Unity engine: objects, components, behaviours and the player loop, with only
// what src/ and the start call. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

#pragma warning disable 660, 661

namespace UnityEngine {
  public class SerializeField : Attribute {
  }

  public class Space : Attribute {
  }

  public class Header : Attribute {
    public Header(string header) {
    }
  }

  public class RequireComponent : Attribute {
    public RequireComponent(Type type) {
    }
  }

  public class Object {
    public string name;
    internal bool destroyed;

    private static bool Alive(Object o) {
      return !(o is null) && !o.destroyed;
    }

    // A destroyed object equals null, as in Unity.
    public static bool operator ==(Object a, Object b) {
      return ReferenceEquals(a, b) || !Alive(a) && !Alive(b);
    }

    public static bool operator !=(Object a, Object b) {
      return !(a == b);
    }

    public static Object FindObjectOfType(Type type) {
      // Unlike Unity's, which skips inactive objects, this also returns components on inactive
      // ones, in creation order.
      return PlayerLoop.objects.SelectMany(go => go.components).FirstOrDefault(type.IsInstanceOfType);
    }
  }

  public class GameObject : Object {
    public Transform transform;
    public bool activeSelf { get; private set; } = true;
    internal List<Component> components = new List<Component>();

    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      PlayerLoop.objects.Add(this);
    }

    public void SetActive(bool value) {
      activeSelf = value;
    }

    public T AddComponent<T>() where T : Component, new() {
      T component = new T();
      component.name = name;
      component.gameObject = this;
      components.Add(component);
      if(component is MonoBehaviour behaviour) PlayerLoop.fresh.Add(behaviour);
      return component;
    }
  }

  public class Component : Object {
    public GameObject gameObject;

    public Transform transform {
      get { return gameObject.transform; }
    }
  }

  public class Transform : Component {
    public Vector3 position;
    public Vector3 localScale = Vector3.one;
    public Quaternion rotation = Quaternion.identity;
    private Transform parent_transform;
    private List<Transform> children = new List<Transform>();

    public Transform parent {
      get { return parent_transform; }
      set {
        parent_transform = value;
        // A null parent throws here, where Unity moves the transform to the root, and the old
        // parent keeps listing this child.
        value.children.Add(this);
      }
    }

    public void Rotate(float x, float y, float z) {
      rotation.eulerAngles += new Vector3(x, y, z);
    }

    public Transform Find(string name) {
      // Matches direct children by name only; Unity's Find also takes paths such as a/b.
      return children.Find(c => c.name == name);
    }
  }

  public class MonoBehaviour : Component {
    public static void print(object message) {
      Console.WriteLine(message);
    }

    public void StartCoroutine(IEnumerator routine) {
      PlayerLoop.Step(routine);
    }

    // Awake, Start and Update are private: found by name on the class first, then its bases.
    internal void Call(string method) {
      for(Type type = GetType(); type != null; type = type.BaseType) {
        MethodInfo found = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public |
                                          BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        if(found != null) {
          found.Invoke(this, null);
          return;
        }
      }
    }
  }

  public class WaitForSeconds {
    internal float seconds;

    public WaitForSeconds(float seconds) {
      this.seconds = seconds;
    }
  }

  public class WaitForEndOfFrame {
  }

  public static class Time {
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
  }

  public static class Input {
    // No pointer here.
    public static bool GetMouseButtonDown(int button) {
      return false;
    }
  }

  public static class PlayerLoop {
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<MonoBehaviour> fresh = new List<MonoBehaviour>();
    internal static List<(IEnumerator routine, float wake, int frame)> waiting =
      new List<(IEnumerator, float, int)>();
    private static int frame;

    // Runs a coroutine up to its next yield and keeps it until its wait is over.
    internal static void Step(IEnumerator routine) {
      if(!routine.MoveNext()) return;
      WaitForSeconds wait = routine.Current as WaitForSeconds;
      waiting.Add((routine, Time.time + (wait == null ? 0 : wait.seconds), frame));
    }

    // One frame: the start calls this once per frame.
    public static void Run(float deltaTime) {
      Time.deltaTime = deltaTime;
      MonoBehaviour[] started = fresh.ToArray();
      fresh.Clear();
      // Awake and Start run here even on inactive objects, where Unity defers them until the
      // object is first activated.
      foreach(MonoBehaviour behaviour in started) behaviour.Call("Awake");
      foreach(MonoBehaviour behaviour in started) behaviour.Call("Start");
      // Only the object's own activeSelf counts here; Unity also stops Update when a parent is
      // inactive.
      var active = objects.Where(go => go.activeSelf).SelectMany(go => go.components).OfType<MonoBehaviour>();
      foreach(MonoBehaviour behaviour in active.ToArray()) behaviour.Call("Update");
      foreach(var entry in waiting.ToArray()) {
        if(entry.frame < frame && Time.time >= entry.wake) {
          waiting.Remove(entry);
          Step(entry.routine);
        }
      }
      Time.time += deltaTime;
      frame++;
      SceneManager.EndFrame();
    }
  }
}
