/*
 * Raises background loading priority and, on Start, loads the "Main" scene asynchronously,
 * replacing this one.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneDebugController : MonoBehaviour {
	private void Awake() {
		

	}

	private void Start() {
		Application.backgroundLoadingPriority = ThreadPriority.High;
		SceneManager.LoadSceneAsync("Main", LoadSceneMode.Single);
	}

	private void Update() {
		
	}
}
