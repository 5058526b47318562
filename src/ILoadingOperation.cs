/*
 * Loading task contract: start it, then poll for completion and any error.
 */
using UnityEngine;
using System;

public interface ILoadingOperation
{
    bool IsLoadingDone();
    Exception GetLoadingError();
    void StartLoading();
}
