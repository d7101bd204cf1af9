/*
 * Concrete, non-generic UnityEvent subclasses, one per argument signature, so that each signature
 * has a named event type that fields and listeners can share.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnityEventCustom : UnityEvent
{
}
public class UnityEventBool : UnityEvent<bool>
{
}
public class UnityEventInt : UnityEvent<int>
{
}
public class UnityEventFloat : UnityEvent<float>
{
}
public class UnityEventString : UnityEvent<string>
{
}
public class UnityEventVector2 : UnityEvent<Vector2>
{
}
public class UnityEventTransform : UnityEvent<Transform>
{
}
public class UnityEventGameObject : UnityEvent<GameObject>
{
}
public class UnityEventComponent : UnityEvent<Component>
{
}
public class UnityEventMono : UnityEvent<MonoBehaviour>
{
}
public class UnityEventStringInt : UnityEvent<string, int>
{
}
public class UnityEventAuthState : UnityEvent<AuthState>
{
}
