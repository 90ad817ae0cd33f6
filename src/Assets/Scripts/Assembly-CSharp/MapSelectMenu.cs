/// <summary>
/// Runs a horizontal carousel of map panels that slides one step left or right. It keeps four panel
/// objects in a rotating list, and the panel at index 1 is the centered one. Start sizes the panels
/// from the camera's screen extents, lays them out one step apart, and places the header texts and
/// switch buttons. Move rotates the list, changes pose and sets a move state; Update then eases
/// this object's x each frame toward stepOffset * pose, while the center header grows and the side
/// headers shrink and fade. On arrival the state returns to idle, the buttons are re-enabled and
/// OnSwitch reports the new center. With fewer than four source panels, clones fill the empty
/// slots, and each move swaps in a fresh clone and destroys the replaced one on arrival.
/// </summary>
public class MapSelectMenu : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Seconds to wait after a re-enable before DeliveryNotificator.Instance.Check is run.
    /// </summary>
    private const float DELIVEY_CHECK_DELAY = 1f;
    /// <summary>
    /// Called with the new center panel when a slide finishes, and with allElements[0] when the
    /// menu is re-enabled.
    /// </summary>
    public OnSwitchDgt OnSwitch;
    /// <summary>
    /// Called with the new center panel as soon as Move rotates the list, before any motion starts.
    /// </summary>
    public OnSwitchDgt OnSwitchInstant;
    /// <summary>
    /// Multiplied by Time.deltaTime to give the SmoothDamp smoothing time, so a larger value slows
    /// every slide and every header animation.
    /// </summary>
    public float switchSpeed;
    public UnityEngine.GameObject elementConners;
    public UnityEngine.GameObject elementMiddle;
    /// <summary>
    /// Source panels: index 0 starts centered and index 1 starts on the left; indexes 2 and 3, when
    /// present, fill the right and spare slots, and clones are made otherwise. Start needs at least
    /// two entries.
    /// </summary>
    public System.Collections.Generic.List<UnityEngine.GameObject> allElements;
    public MapSelectMenuSwitchControl switchBtns;
    private States m_State;
    private UnityEngine.GameObject tempContainer;
    private UnityEngine.GameObject tempContainer2;
    private UnityEngine.GameObject destroyContainer;
    /// <summary>
    /// Working ring of exactly four panels: 0 is left, 1 is center, 2 is right and 3 is spare. Move
    /// rotates it, and all content and header updates address panels by these indexes.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> elements;
    /// <summary>
    /// Target x for this transform, recomputed each Update as stepOffset * pose.
    /// </summary>
    private float offset;
    /// <summary>
    /// Net step count: +1 for each right move and -1 for each left move, with no bound.
    /// </summary>
    private int pose;
    /// <summary>
    /// Distance between the centers of neighbouring panels, which is the panel width plus the
    /// btwoffset gap.
    /// </summary>
    private float stepOffset;
    private tk2dCamera guicamera;
    private UnityEngine.Vector2 blockSize;
    private float oldoffset;
    /// <summary>
    /// Resting x recorded at the end of the last slide; Update measures the distance travelled from
    /// it.
    /// </summary>
    private UnityEngine.Vector3 oldLocalPos;
    /// <summary>
    /// Set once the neighbouring panel has been repositioned during the current slide, and cleared
    /// on arrival so the next slide can do it again.
    /// </summary>
    private bool elementCorrected;
    /// <summary>
    /// Local header x used for side panels: the left panel's header goes to +x and the right
    /// panel's to -x.
    /// </summary>
    private UnityEngine.Vector2 headerDisablePos;
    private UnityEngine.GameObject container;
    /// <summary>
    /// Startup auto-scroll progress: 0 means not yet done, -1 means the first of two battle-mode-3
    /// moves is done, and 1 means finished.
    /// </summary>
    private int is_scrolled;
    private float btwoffset = 30F;
    /// <summary>
    /// SmoothDamp velocities: 0 for the carousel x, 1-4 for the center header's position and scale,
    /// 5-8 for the left header, 9-12 for the right header, and 13-15 for the center, left and right
    /// alphas.
    /// </summary>
    private float[] velo = new float[16];
    /// <summary>
    /// Makes the first OnEnable, which runs before Start has built the carousel, skip the focus
    /// callbacks.
    /// </summary>
    private bool isFirstInit = true;
    private bool isFirstChange = true;

    public delegate void OnSwitchDgt(UnityEngine.GameObject obj);

    /// <summary>
    /// Move sets moveLeft or moveRight, and the next Update turns them into movingLeft or
    /// movingRight, which animate. Move is accepted only in idle.
    /// </summary>
    private enum States
    {
        idle = 0,
        moveLeft = 1,
        movingLeft = 2,
        moveRight = 3,
        movingRight = 4,
    }

    private void OnDisable()
    {
    }

    private void OnEnable()
    {
        if (!isFirstInit)
        {
            // Reports allElements[0] rather than elements[1], so after earlier slides the reported
            // panel can differ from the one on screen.
            OnChangeFocus(allElements[0]);
            if (OnSwitch != null)
            {
                OnSwitch(allElements[0]);
            }

            MonoBehaviourTimer.StartTimer(
                this, DELIVEY_CHECK_DELAY, () => DeliveryNotificator.Instance.Check(), 1u);
        }
        else
        {
            isFirstInit = false;
        }

        UpdateDescriptions();
    }

    private void OnChangeFocus(UnityEngine.GameObject focusedobj)
    {
    }

    private void Start()
    {
      this.guicamera = tk2dCamera.Instance;
      // Width is twice (xMax - 272). For example, xMax 683 gives a width of 822, and with the 30
      // gap stepOffset becomes 852.
      this.blockSize.x = (this.guicamera.ScreenExtents.xMax - 272f) * 2f;
      this.blockSize.y = (this.guicamera.ScreenExtents.yMax - 268f) * 2f;
      MapSelectMenuElement[] componentsInChildren1 = this.GetComponentsInChildren<MapSelectMenuElement>();
      for (int index = 0; index < componentsInChildren1.Length; ++index)
        componentsInChildren1[index].borderX = this.blockSize.x;
      this.elementConners = this.allElements[1];
      this.elementMiddle = this.allElements[0];
      // With fewer than three sources, both right slots get clones: one of the left panel and one
      // of the center panel. With exactly three, the third source fills the right slot and a clone
      // of the left panel becomes the spare.
      if (this.allElements.Count < 3)
      {
        this.tempContainer = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(this.elementConners, this.elementConners.transform.position, this.elementConners.transform.rotation);
        this.tempContainer2 = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(this.elementMiddle, this.elementMiddle.transform.position, this.elementMiddle.transform.rotation);
      }
      else if (this.allElements.Count < 4)
      {
        this.tempContainer = this.allElements[2];
        this.tempContainer2 = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(this.elementConners, this.elementConners.transform.position, this.elementConners.transform.rotation);
      }
      else
      {
        this.tempContainer = this.allElements[2];
        this.tempContainer2 = this.allElements[3];
      }
      // Slot panels are put under the same parent as the left panel, and the "(Clone)" suffix that
      // Instantiate adds is stripped so clone names match their sources.
      this.tempContainer.transform.parent = this.elementConners.transform.parent;
      this.tempContainer.name = this.tempContainer.name.Replace("(Clone)", string.Empty);
      this.tempContainer2.transform.parent = this.elementConners.transform.parent;
      this.tempContainer2.name = this.tempContainer2.name.Replace("(Clone)", string.Empty);
      this.pose = 0;
      this.stepOffset = this.blockSize.x + this.btwoffset;
      this.oldLocalPos = UnityEngine.Vector3.zero;
      this.elements = new System.Collections.Generic.List<UnityEngine.GameObject>();
      this.elements.Add(this.elementConners);
      this.elements.Add(this.elementMiddle);
      this.elements.Add(this.tempContainer);
      this.elements.Add(this.tempContainer2);
      // Only the centered panel shows its content.
      this.elements[0].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(false);
      this.elements[1].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(true);
      this.elements[2].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(false);
      this.elements[3].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(false);
      this.headerDisablePos = new UnityEngine.Vector2(this.blockSize.x / 2f - 122f, this.blockSize.y / 2f - 22f);
      // The side headers (indexes 0 and 2) start at their side pose at y 440. The left one goes to
      // +headerDisablePos.x and the right one to -x, each on the edge facing the center. The
      // center header is left for TextUpdate to animate.
      for (int index = 0; index <= 2; ++index)
      {
        if (index != 1)
        {
          UnityEngine.GameObject headerName = this.elements[index].transform.GetComponentInChildren<MapSelectMenuElement>().HeaderName;
          float x = index == 2 ? this.headerDisablePos.x * -1f : this.headerDisablePos.x;
          headerName.transform.localPosition = new UnityEngine.Vector3(x, 440f, headerName.transform.localPosition.z);
        }
      }
      // Slots are placed at 0, -step, +step and +2*step for the center, left, right and spare
      // panels. Each panel's Fill, BorderX and BgX children are stretched to the panel width.
      this.elementMiddle.transform.localPosition = new UnityEngine.Vector3(0.0f, this.elementMiddle.transform.localPosition.y, 0.0f);
      foreach (UnityEngine.Transform transform2 in this.elementMiddle.transform)
      {
        this.SetBlockBordersPosition(transform2);
        this.SetBlockFillPosition(transform2);
      }
      UnityEngine.Vector3 connersPosition = this.elementConners.transform.localPosition;
      this.elementConners.transform.localPosition = new UnityEngine.Vector3((this.blockSize.x + this.btwoffset) * -1f, connersPosition.y, connersPosition.z);
      foreach (UnityEngine.Transform transform2 in this.elementConners.transform)
      {
        this.SetBlockBordersPosition(transform2);
        this.SetBlockFillPosition(transform2);
      }
      UnityEngine.Vector3 tempPosition = this.tempContainer.transform.localPosition;
      this.tempContainer.transform.localPosition = new UnityEngine.Vector3(this.blockSize.x + this.btwoffset, tempPosition.y, tempPosition.z);
      foreach (UnityEngine.Transform transform2 in this.tempContainer.transform)
      {
        this.SetBlockBordersPosition(transform2);
        this.SetBlockFillPosition(transform2);
      }
      UnityEngine.Vector3 temp2Position = this.tempContainer2.transform.localPosition;
      this.tempContainer2.transform.localPosition = new UnityEngine.Vector3((this.blockSize.x + this.btwoffset) * 2f, temp2Position.y, temp2Position.z);
      foreach (UnityEngine.Transform transform2 in this.tempContainer2.transform)
      {
        this.SetBlockBordersPosition(transform2);
        this.SetBlockFillPosition(transform2);
      }
      // LeftBtn and RightBtn sit 120 units inside the screen edges on their side; any other child
      // gets x 0.
      foreach (UnityEngine.Transform transform2 in this.switchBtns.transform)
      {
        float side = 0.0f;
        if (transform2.name == "LeftBtn")
          side = -1f;
        if (transform2.name == "RightBtn")
          side = 1f;
        transform2.localPosition = new UnityEngine.Vector3((this.guicamera.ScreenExtents.xMax - 120f) * side, transform2.localPosition.y, transform2.localPosition.z);
      }
    }

    private void SetBlockFillPosition(UnityEngine.Transform obj)
    {
        if (obj.name == "Fill")
        {
            tk2dSlicedSprite fillSprite = obj.GetComponent<tk2dSlicedSprite>();
            fillSprite.dimensions = new UnityEngine.Vector2(blockSize.x, fillSprite.dimensions.y);
        }
    }

    /// <summary>
    /// Stretches BorderX or BgX to the panel width. When the sprite has a collider, it also widens
    /// the BoxCollider so the hit area matches.
    /// </summary>
    private void SetBlockBordersPosition(UnityEngine.Transform obj)
    {
        if (obj.name == "BorderX" || obj.name == "BgX")
        {
            tk2dSlicedSprite borderSprite = obj.GetComponent<tk2dSlicedSprite>();
            borderSprite.dimensions = new UnityEngine.Vector2(blockSize.x, borderSprite.dimensions.y);
            if (borderSprite.collider)
            {
                UnityEngine.BoxCollider boxCollider = borderSprite.GetComponent(typeof(UnityEngine.BoxCollider)) as UnityEngine.BoxCollider;
                boxCollider.size = new UnityEngine.Vector3(blockSize.x, boxCollider.size.y, boxCollider.size.z);
            }
        }
    }

    private void Update()
    {
        // Startup auto-scroll runs until is_scrolled turns positive. Mode 1 moves right once, mode
        // 2 moves left once, and mode 3 moves left twice. Any other mode just marks it done.
        if (this.is_scrolled <= 0)
        {
            if (SniperArena.battle_mode == 1)
            {
                this.Move(true);
                this.is_scrolled = 1;
            }
            else if (SniperArena.battle_mode == 2)
            {
                this.Move(false);
                this.is_scrolled = 1;
            }
            else if (SniperArena.battle_mode == 3)
            {
                // Because Move ignores calls outside idle, the second mode-3 step waits here until
                // the first slide has finished.
                if (this.state == States.idle)
                {
                    this.Move(false);
                    if (this.is_scrolled == 0)
                        this.is_scrolled = -1;
                    else
                        this.is_scrolled = 1;
                }
            }
            else
                this.is_scrolled = 1;
        }
        // Requested moves become active here, and the same frame already starts animating them.
        if (this.state == States.moveRight)
            this.state = States.movingRight;
        if (this.state == States.moveLeft)
            this.state = States.movingLeft;
        this.offset = this.stepOffset * this.pose;
        if (this.state == States.movingLeft || this.state == States.movingRight)
            this.MoveElements();
        // Once the menu has travelled 272 units from its last rest, the panel that belongs beside
        // the new center is placed once per slide. On a left slide elements[2] goes to local
        // -step*pose + step, which lands at +step on screen. On a right slide elements[0] goes to
        // -step*pose - step; with pose 1 that is -2*step local and -step on screen.
        if (!this.elementCorrected && UnityEngine.Mathf.Abs(this.transform.localPosition.x - this.oldLocalPos.x) >= 272f)
        {
            if (this.state == States.movingLeft)
                this.elements[2].transform.localPosition = new UnityEngine.Vector3((this.blockSize.x + this.btwoffset) * this.pose * -1f + (this.blockSize.x + this.btwoffset), this.elements[2].transform.localPosition.y, this.elements[2].transform.localPosition.z);
            if (this.state == States.movingRight)
                this.elements[0].transform.localPosition = new UnityEngine.Vector3((this.blockSize.x + this.btwoffset) * this.pose * -1f - (this.blockSize.x + this.btwoffset), this.elements[2].transform.localPosition.y, this.elements[2].transform.localPosition.z);
            this.elementCorrected = true;
        }
    }
    /// <summary>
    /// Each moving frame, eases the center header toward (0, 600), scale 1.45 and full alpha, drawn
    /// as one unformatted line. The side headers are eased toward (±headerDisablePos.x, 440), scale
    /// 1 and half alpha, wrapped at 214 with formatting on.
    /// </summary>
    private void TextUpdate()
    {
        UnityEngine.GameObject centerHeaderObject = this.elements[1].transform.GetComponentInChildren<MapSelectMenuElement>().HeaderName;
        centerHeaderObject.transform.localPosition = new UnityEngine.Vector3(UnityEngine.Mathf.SmoothDamp(centerHeaderObject.transform.localPosition.x, 0.0f, ref this.velo[1], this.switchSpeed * UnityEngine.Time.deltaTime), UnityEngine.Mathf.SmoothDamp(centerHeaderObject.transform.localPosition.y, 600f, ref this.velo[2], this.switchSpeed * UnityEngine.Time.deltaTime), centerHeaderObject.transform.localPosition.z);
        tk2dTextMesh centerHeader = centerHeaderObject.GetComponent<tk2dTextMesh>();
        centerHeader.wordWrapWidth = 3000;
        centerHeader.formatting = false;
        centerHeader.scale = new UnityEngine.Vector3(UnityEngine.Mathf.SmoothDamp(centerHeader.scale.x, 1.45f, ref this.velo[3], this.switchSpeed * UnityEngine.Time.deltaTime), UnityEngine.Mathf.SmoothDamp(centerHeader.scale.y, 1.45f, ref this.velo[4], this.switchSpeed * UnityEngine.Time.deltaTime), centerHeader.scale.z);
        centerHeader.color = new UnityEngine.Color(centerHeader.color.r, centerHeader.color.g, centerHeader.color.b, UnityEngine.Mathf.SmoothDamp(centerHeader.color.a, 1f, ref this.velo[13], this.switchSpeed * UnityEngine.Time.deltaTime));
        UnityEngine.GameObject leftHeaderObject = this.elements[0].transform.GetComponentInChildren<MapSelectMenuElement>().HeaderName;
        leftHeaderObject.transform.localPosition = new UnityEngine.Vector3(UnityEngine.Mathf.SmoothDamp(leftHeaderObject.transform.localPosition.x, this.headerDisablePos.x, ref this.velo[5], this.switchSpeed * UnityEngine.Time.deltaTime), UnityEngine.Mathf.SmoothDamp(leftHeaderObject.transform.localPosition.y, 440f, ref this.velo[6], this.switchSpeed * UnityEngine.Time.deltaTime), leftHeaderObject.transform.localPosition.z);
        tk2dTextMesh leftHeader = leftHeaderObject.GetComponent<tk2dTextMesh>();
        leftHeader.wordWrapWidth = 214;
        leftHeader.formatting = true;
        leftHeader.scale = new UnityEngine.Vector3(UnityEngine.Mathf.SmoothDamp(leftHeader.scale.x, 1f, ref this.velo[7], this.switchSpeed * UnityEngine.Time.deltaTime), UnityEngine.Mathf.SmoothDamp(leftHeader.scale.y, 1f, ref this.velo[8], this.switchSpeed * UnityEngine.Time.deltaTime), leftHeader.scale.z);
        leftHeader.color = new UnityEngine.Color(leftHeader.color.r, leftHeader.color.g, leftHeader.color.b, UnityEngine.Mathf.SmoothDamp(leftHeader.color.a, 0.5f, ref this.velo[14], this.switchSpeed * UnityEngine.Time.deltaTime));
        UnityEngine.GameObject rightHeaderObject = this.elements[2].transform.GetComponentInChildren<MapSelectMenuElement>().HeaderName;
        rightHeaderObject.transform.localPosition = new UnityEngine.Vector3(UnityEngine.Mathf.SmoothDamp(rightHeaderObject.transform.localPosition.x, this.headerDisablePos.x * -1f, ref this.velo[9], this.switchSpeed * UnityEngine.Time.deltaTime), UnityEngine.Mathf.SmoothDamp(rightHeaderObject.transform.localPosition.y, 440f, ref this.velo[10], this.switchSpeed * UnityEngine.Time.deltaTime), rightHeaderObject.transform.localPosition.z);
        tk2dTextMesh rightHeader = rightHeaderObject.GetComponent<tk2dTextMesh>();
        rightHeader.wordWrapWidth = 214;
        rightHeader.formatting = true;
        rightHeader.scale = new UnityEngine.Vector3(UnityEngine.Mathf.SmoothDamp(rightHeader.scale.x, 1f, ref this.velo[11], this.switchSpeed * UnityEngine.Time.deltaTime), UnityEngine.Mathf.SmoothDamp(rightHeader.scale.y, 1f, ref this.velo[12], this.switchSpeed * UnityEngine.Time.deltaTime), rightHeader.scale.z);
        rightHeader.color = new UnityEngine.Color(rightHeader.color.r, rightHeader.color.g, rightHeader.color.b, UnityEngine.Mathf.SmoothDamp(rightHeader.color.a, 0.5f, ref this.velo[15], this.switchSpeed * UnityEngine.Time.deltaTime));
    }

    /// <summary>
    /// On arrival, destroys any clone replaced by Move and snaps x exactly to offset. It then
    /// records the rest position, re-enables switching, returns to idle and reports the new center
    /// through OnSwitch.
    /// </summary>
    private void MoveElements()
    {
        this.transform.localPosition = new UnityEngine.Vector3(UnityEngine.Mathf.SmoothDamp(this.transform.localPosition.x, this.offset, ref this.velo[0], this.switchSpeed * UnityEngine.Time.deltaTime), this.transform.localPosition.y, this.transform.localPosition.z);
        this.TextUpdate();
        if (this.CheckDestination())
        {
            Destroy(destroyContainer);
            this.transform.localPosition = new UnityEngine.Vector3(this.offset, this.transform.localPosition.y, this.transform.localPosition.z);
            this.oldLocalPos = this.transform.localPosition;
            this.elementCorrected = false;
            this.switchBtns.On();
            this.state = States.idle;
            this.OnChangeFocus(this.elements[1]);

            if (this.OnSwitch != null)
            {
                this.OnSwitch(this.elements[1]);
            }
        }

        // Puts the switch buttons at the negated menu x, which cancels the slide for them when
        // they sit under this object.
        this.switchBtns.transform.localPosition = new UnityEngine.Vector3(this.transform.localPosition.x * -1f, this.switchBtns.transform.localPosition.y, this.switchBtns.transform.localPosition.z);
    }

    /// <summary>
    /// Arrival uses a 1-unit tolerance on the approach side. For example, on a left slide to offset
    /// -852, an x of -851.4 already counts as arrived.
    /// </summary>
    private bool CheckDestination()
    {
        if (this.state == States.movingLeft && this.transform.localPosition.x <= this.offset + 1f || this.state == States.movingRight && this.transform.localPosition.x >= this.offset - 1f)
            return true;
        else
            return false;
    }

    /// <summary>
    /// true slides the panels right: pose rises and the old left panel becomes the center. false
    /// does the mirror move. Calls made while a slide is running are ignored.
    /// </summary>
    public void Move(bool direction)
    {
        if (this.state != States.idle)
            return;
        this.switchBtns.Off();
        if (direction)
        {
            ++this.pose;
            this.container = this.elements[3];
            this.elements[3] = this.elements[2];
            this.elements[2] = this.elements[1];
            this.elements[1] = this.elements[0];
            this.elements[0] = this.container;
            // Captures slot 0's position, rotation and parent before it may be replaced, so the
            // clone takes its place.
            TransformData data = TransformUtils.Clone(this.elements[0].transform);
            // With fewer than four sources, the panel rotated into slot 0 is queued for
            // destruction on arrival and replaced by a clone of the panel now at index 3.
            if (this.allElements.Count < 4)
            {
                this.destroyContainer = this.elements[0];
                this.elements[0] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.elements[3], data.position, data.rotation);
            }
            // elementMiddle and elementConners are repointed to slots 0 and 3 after every move.
            this.elementMiddle = this.elements[0];
            this.elementConners = this.elements[3];
            this.elements[0].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(false);
            this.elements[1].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(true);
            this.elements[2].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(false);
            this.elements[3].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(false);
            this.elements[0].name = this.elements[0].name.Replace("(Clone)", string.Empty);
            this.elements[0].transform.parent = data.parent;
            this.state = States.moveRight;
        }
        else
        {
            --this.pose;
            this.container = this.elements[0];
            this.elements[0] = this.elements[1];
            this.elements[1] = this.elements[2];
            this.elements[2] = this.elements[3];
            this.elements[3] = this.container;
            TransformData data = TransformUtils.Clone(this.elements[3].transform);
            // Mirror of the right move: the panel rotated into slot 3 is queued for destruction
            // and replaced by a clone of slot 0.
            if (this.allElements.Count < 4)
            {
                this.destroyContainer = this.elements[3];
                this.elements[3] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.elements[0], data.position, data.rotation);
            }
            this.elementMiddle = this.elements[0];
            this.elementConners = this.elements[3];
            this.elements[0].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(false);
            this.elements[1].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(true);
            this.elements[2].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(false);
            this.elements[3].GetComponentInChildren<MapSelectMenuElement>().Content.SetActive(false);
            this.elements[3].name = this.elements[3].name.Replace("(Clone)", string.Empty);
            this.elements[3].transform.parent = data.parent;
            this.state = States.moveLeft;
        }

        // Fires before any motion, unlike OnSwitch, which waits for arrival.
        if (this.OnSwitchInstant != null)
        {
            this.OnSwitchInstant(this.elements[1]);
        }

        // Zeroing the velocities keeps SmoothDamp from carrying speed over from the previous
        // slide.
        for (int index = 0; index < this.velo.Length; ++index)
            this.velo[index] = 0.0f;
    }

    /// <summary>
    /// Returns the live ring, so callers see later rotations and any change they make affects the
    /// carousel.
    /// </summary>
    public System.Collections.Generic.List<UnityEngine.GameObject> GetElements()
        {
            return this.elements;
        }

    private void UpdateDescriptions()
    {
    }

    private States state {
      get
      {
        return this.m_State;
      }
      set
      {
        // UpdateDescriptions runs only when the state actually changes.
        if (this.m_State == value)
          return;
        this.m_State = value;
        this.UpdateDescriptions();
      }
    }
}
