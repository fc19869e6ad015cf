/*
 * Raises toClose_evnt when the close button is released, but only while isEnabled is true; it
 * defaults to false.
 */
using System;
using UnityEngine;

public class UI_Testers : MonoBehaviour {
[HideInInspector]
public bool isEnabled;
public tk2dUIItem closeButton;

private void Start() { closeButton.OnUp += close; }

private void close() {
if (!isEnabled) { return; }
if (toClose_evnt != null) { toClose_evnt(this); }
}

public event Action<UI_Testers> toClose_evnt;
}
