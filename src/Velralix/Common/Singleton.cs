using UnityEngine;

namespace Velralix.Common
{
    /// <summary>
    /// Gives the scene's component of type T, and creates one on a new object when there is none.
    /// </summary>
    public class Singleton<T> where T : MonoBehaviour
    {
        static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = (T)Object.FindObjectOfType(typeof(T));
                    if (s_instance == null)
                    {
                        s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return s_instance;
            }
        }
    }
}
