/*
 * A slider that plays queued tweens one after another, each moving the value from its range's min
 * to its max over tweenDuration and then running its callback; Stop drops the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAnimatedSlider : MonoBehaviour
{
    public Slider slider;
    public int heroIndex;
    public float tweenDuration = 0.5f;

    private readonly Queue<KeyValuePair<RangeFloat, Action>> tweens = new Queue<KeyValuePair<RangeFloat, Action>>();
    private float tweenTime;

    public float Value
    {
        get { return Slider.value; }
        set { Slider.value = value; }
    }

    private Slider Slider { get { return slider ? slider : (slider = GetComponent<Slider>()); } }

    public void Stop()
    {
        tweens.Clear();
        tweenTime = 0;
    }

    public void AddTween(RangeFloat range, Action onDone = null)
    {
        tweens.Enqueue(new KeyValuePair<RangeFloat, Action>(range, onDone));
    }

    private void Update()
    {
        if (tweens.Count == 0) return;
        var tween = tweens.Peek();
        tweenTime += Time.deltaTime;
        float progress = tweenDuration > 0 ? Mathf.Clamp01(tweenTime / tweenDuration) : 1;
        Value = Mathf.Lerp(tween.Key.min, tween.Key.max, progress);
        if (progress < 1) return;
        tweens.Dequeue();
        tweenTime = 0;
        if (tween.Value != null) tween.Value();
    }
}
