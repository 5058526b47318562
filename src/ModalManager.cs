/*
 * Shows modal dialogs one at a time through a lazily created singleton. Queued modals wait in
 * high, medium and low queues and are taken highest first whenever nothing is in process. Each
 * shown modal gets a finish callback that advances to the next one. ShowNow displays a modal
 * immediately, even over another, and its finish resumes the queue only when no queued modal is
 * current.
 */
using System.Collections;
using UnityEngine;

public class ModalManager {
	/// <summary>
	/// The nested class's static constructor defers creating the instance until Instance is first
	/// read.
	/// </summary>
	private class Nested {
		static Nested() { }
		internal static readonly ModalManager instance = new ModalManager();
	}

	public static ModalManager Instance {
		get {
			return Nested.instance;
		}
	}


	private ModalManager() {

	}

	/// <summary>
	/// Holds the modal last taken from a queue; it becomes null only when StartNextShow finds all
	/// queues empty.
	/// </summary>
	private ModalShowClass showObjNow = null;
	private bool isInProcess = false;

	Queue showClassHighList = new Queue();
	Queue showClassMediumList = new Queue();
	Queue ishowClassLowList = new Queue();

	/// <summary>
	/// Adding while a modal is showing only enqueues; the current modal's finish callback picks the
	/// new entry up later.
	/// </summary>
	private void UpdateShowModal() {
		if (!isInProcess) {
			StartNextShow();
		}
	}

	public bool IsDialogOpened {
		get {
			return isInProcess;
		}
	}

	enum ShowPriority {
		High,
		Medium,
		Low,
	}

	private void AddShowQueuePriority(ModalShowClass objToShow, ShowPriority showPriority) {
		switch (showPriority) {
		case ShowPriority.High:
			showClassHighList.Enqueue(objToShow);
			break;
		case ShowPriority.Medium:
			showClassMediumList.Enqueue(objToShow);
			break;
		case ShowPriority.Low:
			ishowClassLowList.Enqueue(objToShow);
			break;
		}
		UpdateShowModal();
	}

	public void AddToDefaultQueue(ModalShowClass objToShow) {
		AddShowQueuePriority(objToShow, ShowPriority.Medium);
	}

	public void AddToTopQueue(ModalShowClass objToShow) {
		AddShowQueuePriority(objToShow, ShowPriority.High);
	}

	public void AddToBottomQueue(ModalShowClass objToShow) {
		AddShowQueuePriority(objToShow, ShowPriority.Low);
	}

	public void ShowNow(ModalShowClass objToShow) {
		ShowNow(objToShow, true);
	}

	/// <summary>
	/// With one low and one medium modal queued, the medium one is returned first. Returns null
	/// when all three queues are empty.
	/// </summary>
	private ModalShowClass getFirstQueue() {
		ModalShowClass newModal = null;
		if (showClassHighList.Count > 0) {
			newModal = (ModalShowClass)showClassHighList.Dequeue();
		}
		else if (showClassMediumList.Count > 0) {
			ConsoleLog.Log("Start Get Med Q");
			newModal = (ModalShowClass)showClassMediumList.Dequeue();
			ConsoleLog.Log("End Get Med Q");
		}
		else if (ishowClassLowList.Count > 0) {
			newModal = (ModalShowClass)ishowClassLowList.Dequeue();
		}

		return newModal;
	}

	private void ShowNow(ModalShowClass objShowNow, bool isShowNow) {
		// The flag is set before StartShow and Show, so a modal added during them is queued rather
		// than shown over this one. StartShow runs first because TutorialIntro builds its steps
		// there.
		isInProcess = true;
		objShowNow.StartShow();
		objShowNow.Show();
		if (isShowNow) {
			objShowNow.SetFinishShowCallback(FinishShowNow);
		}
		else {
			objShowNow.SetFinishShowCallback(FinishShowQueue);
		}
	}

	private void StartNextShow() {
		showObjNow = getFirstQueue();
		if (showObjNow != null) {
			ShowNow(showObjNow, false);
			ConsoleLog.Log("StartNextShow() >>> showObjNow != null");
		}
		else {
			// Only an empty queue clears the flag, so IsDialogOpened stays true across
			// back-to-back queued modals.
			isInProcess = false;
		}
	}

	public void FinishShowQueue() {
		ConsoleLog.Log("FinishShow()");
		StartNextShow();
	}

	public void FinishShowNow() {
		ConsoleLog.Log("FinishShow()");
		// A non-null showObjNow means a queued modal is still current, and its own FinishShowQueue
		// will advance the queue.
		if (showObjNow == null) {
			StartNextShow();
		}
	}
}
