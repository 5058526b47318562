/*
 * Holds an inspector-editable level ID; DummyLobbyCreated has an empty body.
 */
using UnityEngine;

public class TestLobbyCreating : MonoBehaviour
{
    [SerializeField] private string levelID = "event_sc1_FL_clan_2_extreme";

    public void DummyLobbyCreated()
    {
    }
}
