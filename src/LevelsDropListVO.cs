/*
 * Pairs an id with a drop_list string and has no behaviour of its own.
 */
using UnityEngine;

public class LevelsDropListVO {

    public string id;
    public string drop_list;
}
