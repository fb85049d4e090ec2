/*
 * While attached, this component shows an instance of the LoadingWidget resource prefab under its
 * object and deactivates the listed objects. Destroying the component removes the instance and
 * reactivates them. Add and Remove attach and destroy the component. A positive timeout destroys
 * it automatically, which runs the same cleanup.
 */
using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy {
	[DisallowMultipleComponent]
	public class LoadingWidget : MonoBehaviour {

		public Vector2 size;
		public float timeout;
		public GameObject[] disableObjects;

		private GameObject loadingWidgetObject = null;
		
		private void Start() {
			CreateLoadingWidget();
		}

		private void OnDestroy() {
			RemoveLoadingWidget();
		}

		void CreateLoadingWidget() {
			GameObject loadingWidget = Resources.Load("LoadingWidget") as GameObject;
			loadingWidgetObject = Object.Instantiate(loadingWidget);
			// A zero size keeps the prefab's own size.
			if (size != default(Vector2)) {
				loadingWidgetObject.GetComponent<RectTransform>().sizeDelta = size;
			}
			if (timeout > 0) {
				StartCoroutine(TimeoutCoroutine());
			}
			if (disableObjects != null) {
				for (int i = 0; i < disableObjects.Length; i++)
				{
					disableObjects[i].SetActive(false);
				}
			}
			// Passing false keeps the instance's local position, rotation and scale instead of its
			// world placement.
			loadingWidgetObject.transform.SetParent(gameObject.transform, false);
		}

		void RemoveLoadingWidget() {
			if (disableObjects != null) {
				for (int i = 0; i < disableObjects.Length; i++)
				{
					disableObjects[i].SetActive(true);				
				}
			}
			Object.Destroy(loadingWidgetObject);
			loadingWidgetObject = null;
		}

		IEnumerator TimeoutCoroutine() {
			yield return new WaitForSeconds(timeout);
			Object.Destroy(this);
		}

		public static void Add(GameObject parentObject, Vector2 size = default(Vector2), float timeout = 0f, params GameObject[] disableObjects) {
			var component = parentObject.AddComponent<LoadingWidget>();
			// The fields are set before Start runs, which happens on a later frame, so
			// CreateLoadingWidget sees these values.
			if (component != null) {
				component.size = size;
				component.timeout = timeout;
				component.disableObjects = disableObjects;
			}
		}

		public static void Remove(GameObject parentObject) {
			var component = parentObject.GetComponent<LoadingWidget>();
			if (component != null) {
				Object.Destroy(component);
				component = null;
			}
		}

	}
}
