/*
 * Shows short floating text messages on the UI canvas using pooled prefab instances. Each instance
 * is fetched asynchronously and given its text and a font size of 8 before the caller's callback
 * runs. Show then places it on a canvas, plays an up or down animation, and returns the object to
 * the pool once the text colour's alpha reaches zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// shows a toast message consisting of a text.
public class ToastMessage : Handler {
    private Text _text;
    private TextMeshProUGUI _textPro;
    private Animation _animation;

    // show toast by string and default position
    public static void Show(string text) {
        // The viewport centre (0.5, 0.5, 0.5) becomes a screen point with z 0.5, so Show skips the
        // world-to-canvas conversion.
        ToastMessage.Show(text, Camera.main.ViewportToScreenPoint(Vector3.one / 2));
    }

    // show toast by string and position
    public static void Show(string text, Vector3 position) {
        ToastMessage.Create(text, delegate (ToastMessage t) {
            t.Show(position);
        });
    }

    public static void ShowBonus(string text, Vector3 position, Action<ToastMessage> callback) {
        ToastMessage.Create(Prefabs.UI_BONUS_TOAST, text, null, delegate (ToastMessage t) {
            t.Show(position);
            callback(t);
        });
    }

    // make a new toast instance and initialize its variables
    public static void Create(string text, Action<ToastMessage> callback) {
        ToastMessage.Create(text, null, callback);
    }
    public static void Create(string text, Sprite image, Action<ToastMessage> callback) {
        ToastMessage.Create(Prefabs.UI_TOAST_MESSAGE, text, image, callback);
    }
    private static void Create(string prefab, string text, Sprite image, Action<ToastMessage> callback) {
        // The pool returns the object asynchronously, so the callback may run after Create has
        // already returned.
        ObjectPool.GetObjectAsync<GameObject>(prefab, delegate (GameObject obj) {
            var t = obj.GetComponent<ToastMessage>();
            t.text  = text;
            // Every toast is reset to size 8, which overrides any size left on a reused pooled
            // instance.
            t.fontSize = 8;
            callback(t);
        });
    }

    private void Awake() {
        // Inactive children are searched too; when both text components exist, the properties
        // below use the TextMeshPro one.
        _text      = this.GetComponentInChildren<Text>(true);
        _textPro   = this.GetComponentInChildren<TextMeshProUGUI>(true);
        _animation = this.GetComponentInChildren<Animation>();
    }

    // shows this toast at a given position (in Camera.main view)
    public void Show(Vector3 position) {
        this.Show(position, true);
    }
    public void Show(Vector3 position, bool up) {
        this.Show(position, up, UIController.canvas);
    }
    public void Show(Vector3 position, bool up, Canvas parent) {
        // A z magnitude above 1 marks a world position and is converted to canvas space; otherwise
        // the point is used as a screen position.
        if (Mathf.Abs(position.z) > 1) {
            position = UIController.WorldToCanvasPoint(position, parent);
        }

        this.gameObject.SetActive(true);
        // The colour is reset to an opaque default because a reused instance ended its last run
        // with alpha 0, which would otherwise meet the wait condition at once.
        this.color = Colors.TEXT_DEFAULT_LIGHT;

        this.transform.SetParent(parent.transform, false);
        this.transform.position = position;
        // Moving it last among its siblings draws it above them.
        this.transform.SetAsLastSibling();

        // animate toast
        if (up) {
            _animation.Play("ShowToastMessage");
        }
        else {
            _animation.Play("ShowToastMessageDown");
        }

        // wait for animation to finish
        this.RunWhen(
            OnAnimationEnd,
            delegate { return this.color.a == 0; },
            0f
        );

        // fit inside specified rect (screen pixels)
        Utils.FitInRect(this.transform as RectTransform, parent.pixelRect);
    }

    // animation has ended; delete this toast
    public void OnAnimationEnd() {
        // Returns the object to the pool with no delay rather than destroying it.
        ObjectPool.Dispose(this.gameObject, 0f);
    }

    public int fontSize {
        get {
            // The TextMeshPro size is a float and is truncated toward zero by the cast, so 8.7
            // reads as 8.
            return _textPro != null ? (int) _textPro.fontSize : _text.fontSize;
        } 
        set {
            if (_textPro != null) {
                _textPro.fontSize = value;
            }
            else {
                _text.fontSize = value;
            }
         }
    }
    public string text {
        get {
            return (_textPro != null ? _textPro.text : _text.text);
        }
        set {
            if (_textPro != null) {
                _textPro.text = value;
            }
            else {
                _text.text = value;
            }
        }
    }
    public Color color {
        get {
            return (_textPro != null ? _textPro.color : _text.color);
        }
        set {
            if (_textPro != null) {
                _textPro.color = value;
            }
            else {
                _text.color = value;
            }
        }
    }
}
