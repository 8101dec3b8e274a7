/*
 * After Initialize, shifts the root's child RectTransforms sideways by the offset when the screen
 * turns between landscape sides. On LandscapeLeft, children anchored at the left edge (anchorMax.x
 * 0) move right by the offset. On LandscapeRight, children anchored at the right edge move left.
 * Each child is moved back when the orientation flips away from the side that shifted it.
 */
using UnityEngine;

public class AutoSetFullScreen : MonoBehaviour {
	bool mInit = false;
	Transform mRoot = null;
	ScreenOrientation mPreScreenOrient;
	ScreenOrientation mCurScreenOrient;
	float mOffset;

	public void Initialize(float offset) {
		mInit = true;
		mOffset = offset;
		mRoot = transform;
		mCurScreenOrient = Screen.orientation;
		ResetPosition();
	}

	void Update() {
		if (!mInit) {
			return;
		}

		// Only a change of orientation moves anything, so one orientation never gets the offset
		// twice.
		if (mCurScreenOrient != Screen.orientation) {
			mPreScreenOrient = mCurScreenOrient;
			mCurScreenOrient = Screen.orientation;
			ResetPosition();
		}
	}

	void ResetPosition() {
		for (int i = 0; i < mRoot.childCount; i ++) {
			RectTransform child = mRoot.GetChild(i).GetComponent<RectTransform>();
			if (mCurScreenOrient == ScreenOrientation.LandscapeLeft) {
				if (child.anchorMax.x == 0) {
					child.localPosition = child.localPosition + new Vector3(mOffset, 0);
				} else if (child.anchorMax.x == 1 && mPreScreenOrient == ScreenOrientation.LandscapeRight) {
					child.localPosition = child.localPosition + new Vector3(mOffset, 0);
				}
			} else if (mCurScreenOrient == ScreenOrientation.LandscapeRight) {
				if (child.anchorMax.x == 1) {
					child.localPosition = child.localPosition + new Vector3(-mOffset, 0);
				} else if (child.anchorMax.x == 0 && mPreScreenOrient == ScreenOrientation.LandscapeLeft) {
					child.localPosition = child.localPosition + new Vector3(-mOffset, 0);
				}
			}
		}
	}
}
