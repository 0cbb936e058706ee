/*
 * A MonoBehaviour whose Start and Update methods have empty bodies.
 */
namespace ObvaTro
{
  using UnityEngine;

  public class UserIdentity : MonoBehaviour
  {
    private void Start() {
    }

    private void Update() {
    }
  }
}
