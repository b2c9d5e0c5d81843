/*
 * Lets the user resize a graph's container by dragging a handle with the left mouse button. On
 * press, OnPointerDown records the container's position and the furthest right and lowest bottom
 * edges of the components and child graphs inside it. While the button is held, Update sizes the
 * container from that start point to the mouse each frame, keeps it at least 100 by 50 and large
 * enough to enclose those edges, and redraws the graph's lines. On release, OnPointerUp copies the
 * final size and the components' local positions into the graph's data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class Button_Size : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    /// <summary>
    /// Set by a left-button press and cleared by its release; Update only resizes while it is true.
    /// </summary>
    private bool isDown;
    public Graph graph;
    private Graph_Container container;                             // 组件容器引用
    private RectTransform containerRect;                            // 组件容器 RectTransform
    private Vector3 startPos;                                       // 组件容器起始位置坐标
    private float border_right, border_down;                        // right 组件容器下组件的右边界，down 组件容器下组件的下边界
    /// <summary>
    /// graph must be assigned before Awake, since both container references are read from it here.
    /// </summary>
    void Awake() {
        container = this.graph.Container;
        containerRect = this.graph.Container.GetComponent<RectTransform>();
    }

    void Update() {
        if (this.isDown) {
            //计算鼠标移动距离大小
            this.containerRect.sizeDelta = new Vector2(Input.mousePosition.x - startPos.x, startPos.y - Input.mousePosition.y);
            // Dragging above or left of the start gives a small or negative size that these clamps
            // lift; e.g. mouse (250, 520) gives (50, -20), raised to 100 by 50.
            if (this.containerRect.sizeDelta.x < 100f) //组件容器大小至少为100
            {
                this.containerRect.sizeDelta = new Vector2(100f, this.containerRect.sizeDelta.y);
            }
            if (this.containerRect.sizeDelta.y < 50f) //组件容器大小至少为50
            {
                this.containerRect.sizeDelta = new Vector2(this.containerRect.sizeDelta.x, 50f);
            }
            // The content bounds are applied only when there is content, so border values left
            // from an earlier press are ignored for an empty container; each bound adds a 10-unit
            // margin from the container's current position.
            if (this.graph.child_graph.Count > 0 || this.container.componentList.Count > 0) {
                if (this.containerRect.sizeDelta.x < this.border_right - this.containerRect.transform.position.x + 10f) {
                    this.containerRect.sizeDelta = new Vector2(this.border_right - this.containerRect.transform.position.x + 10f, this.containerRect.sizeDelta.y);
                }
                if (this.containerRect.sizeDelta.y < Mathf.Abs(this.border_down - this.containerRect.transform.position.y) + 10f) {
                    this.containerRect.sizeDelta = new Vector2(this.containerRect.sizeDelta.x, Mathf.Abs(this.border_down - this.containerRect.transform.position.y) + 10f);
                }
            }
            this.graph.UpdateChileAllLine(); //更新本组件及子组件关联线
            this.graph.UpdateAllLine();  //更新关联线
        }
    }
    public void OnPointerDown(PointerEventData eventData) {
        // Pointer id -1 is the left mouse button in Unity's event system, so other buttons and
        // touches neither start nor end a resize.
        if (eventData.pointerId == -1) {
            this.isDown = true;
            this.startPos = this.containerRect.transform.position;
            // The first component, or else the first child graph, seeds the borders so the Max and
            // Min loops below start from a real edge.
            if (this.container.componentList.Count > 0) {
                G_Component G_COM = this.container.componentList[0];
                // Components count half their width to the right of their position but their full
                // height below it, while child containers count their full width.
                this.border_right = G_COM.transform.position.x + G_COM.GetComponent<RectTransform>().sizeDelta.x / 2f;
                this.border_down = G_COM.transform.position.y - G_COM.GetComponent<RectTransform>().sizeDelta.y;
            } else if (graph.child_graph.Count > 0) {
                Graph_Container container = graph.child_graph[0].Container;
                this.border_right = container.GetComponent<RectTransform>().position.x + container.GetComponent<RectTransform>().sizeDelta.x;
                this.border_down = container.GetComponent<RectTransform>().position.y - container.GetComponent<RectTransform>().sizeDelta.y;
            }
            for (int i = 0; i < this.container.componentList.Count; i++) {
                this.border_right = Mathf.Max(this.container.componentList[i].transform.position.x + this.container.componentList[i].GetComponent<RectTransform>().sizeDelta.x / 2f, this.border_right);
                this.border_down = Mathf.Min(this.container.componentList[i].transform.position.y - this.container.componentList[i].GetComponent<RectTransform>().sizeDelta.y, this.border_down);
            }
            for (int i = 0; i < this.graph.child_graph.Count; i++) {
                this.border_right = Mathf.Max(this.graph.child_graph[i].Container.transform.position.x + this.graph.child_graph[i].Container.GetComponent<RectTransform>().sizeDelta.x, this.border_right);
                this.border_down = Mathf.Min(this.graph.child_graph[i].Container.transform.position.y - this.graph.child_graph[i].Container.GetComponent<RectTransform>().sizeDelta.y, this.border_down);
            }
        }
    }
    public void OnPointerUp(PointerEventData eventData) {
        if (eventData.pointerId == -1) {
            this.isDown = false;
            // Size and component positions reach the graph's data only on release, not during the
            // drag.
            this.graph.data.width = this.graph.Container.GetComponent<RectTransform>().sizeDelta.x;
            this.graph.data.height = this.graph.Container.GetComponent<RectTransform>().sizeDelta.y;
            for (int i = 0; i < this.graph.Container.componentList.Count; i++) {
                G_Component G_COM = this.graph.Container.componentList[i];
                G_COM.data.x = G_COM.transform.localPosition.x;
                G_COM.data.y = G_COM.transform.localPosition.y;
            }
        }
    }
}
