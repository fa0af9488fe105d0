/*
 * Opening control of a block: on start it asks the Controlboard for its matching closing row and
 * links the two with a Bezier curve whose four control points come from both rows. The curve is
 * redrawn while either row is dragged, a frame after drops or reorders, and whenever this
 * control's screen position changes. Dropping it re-checks bracket order, Else controls and every
 * other row's indent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Linq;
public class ArgumentControlWithBracketDraggable : ArgumentControlDraggable
{
    public GameObject bracket;
    public BezierCurve bezierCurve;
    Transform bezierStartPoint;
    Transform bezierPointUnder;
    Transform bezierPointOver;
    Transform bracketBezierPointUnder;
    Transform bracketBezierPointOver;
    Vector3 startBezierPointPosition;
    bool isOverBracket = true;
    float lastYPos;
    float lastXPos;
    protected override void Start()
    {
        base.Start();
        bezierStartPoint = transform.Find("BezierStartPoint");
        bezierPointUnder = transform.Find("BezierPointUnder");
        bezierPointOver = transform.Find("BezierPointOver");
        bracket = Controlboard._instance.InstantiateBracket(this, control);
        bracketBezierPointOver = bracket.transform.GetChild(0).Find("BezierPointOver");
        bracketBezierPointUnder = bracket.transform.GetChild(0).Find("BezierPointUnder");

        GameObject bezier = Instantiate(Resources.Load("BezierCurve")) as GameObject;
        bezierCurve = bezier.GetComponent<BezierCurve>();
        // The curve sits two levels above the wrapper, outside the list rows, so it can span both
        // rows.
        bezierCurve.transform.SetParent(wrapper.parent.parent);
        bezierCurve.controlPoints[0] = bezierStartPoint;
        bezierCurve.controlPoints[1] = bezierPointUnder;
        bezierCurve.controlPoints[2] = bracketBezierPointOver;
        bezierCurve.controlPoints[3] = bracket.transform.GetChild(0).Find("BezierStartPoint");
        control.bracket = new Bracket(bracket, transform.parent.gameObject);
        CheckForException();
        StartCoroutine(EndDrag());
    }
    public override void OnDrag(PointerEventData data)
    {
        base.OnDrag(data);
        OnDrag();
    }
    public void OnDrag()
    {
        bezierCurve.DrawCurve();

        // When this row is dragged below its bracket the middle points swap so the curve bends the
        // other way; isOverBracket makes the swap happen once per crossing.
        if (wrapper.transform.position.y < bracket.transform.position.y)
        {

            if (isOverBracket)
            {
                isOverBracket = false;
                bezierCurve.controlPoints[1] = bezierPointOver;
                bezierCurve.controlPoints[2] = bracketBezierPointUnder;
            }
        }
        else
        {
            if (!isOverBracket)
            {
                isOverBracket = true;
                bezierCurve.controlPoints[1] = bezierPointUnder;
                bezierCurve.controlPoints[2] = bracketBezierPointOver;
            }
        }
    }
    public override void OnEndDrag(PointerEventData data)
    {
        base.OnEndDrag(data);
        StartCoroutine(EndDrag());
        bracket.GetComponentInChildren<BracketControlDraggable>().CheckForException();
        CheckForException();
        // Moving an opener changes which rows it encloses, so every other row recomputes its
        // indent.
        foreach (var control in Controlboard._instance.activeControlsContent.GetComponentsInChildren<ActiveControlDraggable>())
        {
            if (control.gameObject != gameObject)
            {
                control.CheckIfInsideBracket();
            }
        }
    }
    void CheckForException()
    {
        // Each Else control is rechecked a frame later, after this control's changes settle.
        foreach (var elseControl in FindObjectsOfType<MonoBehaviour>().OfType<ElseControlDraggable>())
        {
            Utility.WaitFrames(1, () =>
            {
                elseControl.CheckForException();
            });
        }
    }
    public override void OnSiblingIndexChanged()
    {
        base.OnSiblingIndexChanged();
        StartCoroutine(EndDrag());
    }
    void LateUpdate()
    {
        // A coordinate of exactly 0 counts as not yet recorded, so it is stored without a redraw;
        // a change on both axes redraws twice.
        if (lastYPos == 0)
        {
            lastYPos = GetComponent<RectTransform>().position.y;
        }
        else
        {
            if (lastYPos != GetComponent<RectTransform>().position.y)
            {
                lastYPos = GetComponent<RectTransform>().position.y;
                ControlMoved();
            }
        }
        if (lastXPos == 0)
        {
            lastXPos = GetComponent<RectTransform>().position.x;
        }
        else
        {
            if (lastXPos != GetComponent<RectTransform>().position.x)
            {
                lastXPos = GetComponent<RectTransform>().position.x;
                ControlMoved();
            }
        }
    }
    public IEnumerator EndDrag()
    {
        // Waits a frame so layout has placed the rows before the curve is drawn; a curve that has
        // already been destroyed is skipped.
        yield return 0;
        if (bezierCurve != null)
        {
            bezierCurve.DrawCurve();
        }
    }
    void ControlMoved()
    {
        bezierCurve.DrawCurve();
    }

    public override void Dispose()
    {
        base.Dispose();
        // The closing row and the curve belong to this control and go with it.
        Destroy(bezierCurve.gameObject);
        Destroy(bracket);
    }
}
