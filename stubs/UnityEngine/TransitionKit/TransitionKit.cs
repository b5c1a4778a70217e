// Stand-in for Prime31 TransitionKit: a fade transition that loads the next scene half way and raises onTransitionComplete when the fade-in ends; nothing is drawn.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prime31.TransitionKit
{
    public class FadeTransition
    {
        public int nextScene = -1;
        public float duration = 0.5f;
    }

    public class TransitionKit : MonoBehaviour
    {
        private static TransitionKit _instance;

        public static event Action onTransitionComplete;

        public static TransitionKit instance
        {
            get
            {
                if (!_instance)
                {
                    GameObject go = new GameObject("TransitionKit");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<TransitionKit>();
                }
                return _instance;
            }
        }

        public void transitionWithDelegate(FadeTransition transition)
        {
            StartCoroutine(Run(transition));
        }

        private IEnumerator Run(FadeTransition transition)
        {
            yield return new WaitForSeconds(transition.duration / 2f);
            if (transition.nextScene >= 0)
                SceneManager.LoadScene(transition.nextScene);
            yield return null;
            yield return new WaitForSeconds(transition.duration / 2f);
            // Only this event is raised, while TransitionKit also raises onScreenObscured once the
            // screen is covered.
            onTransitionComplete?.Invoke();
        }
    }
}
