/*
 * Builds the game's keyboard controls in code as a single InputActionMap. The constructor adds
 * every action and binding to that map, and the PlayerInputActions struct then hands out those
 * same InputAction objects by name. A new map starts disabled, so no action reports input until
 * Enable is called, and Disable silences all of them together. All actions are added in the
 * constructor, before any Enable, because the Input System refuses to add actions to an enabled
 * map.
 */
using UnityEngine.InputSystem;

// The game's input actions, as Unity's Input System generates them from the PlayerInputControl
// input actions asset: one map, PlayerInput, with keyboard bindings, written out in plain code.
public class PlayerInputControl
{
    private readonly InputActionMap m_PlayerInput = new InputActionMap("PlayerInput");
    private readonly InputAction m_Move, m_Run, m_Jump, m_Evade, m_Appel, m_Flower,
        m_One, m_Two, m_Three, m_Four, m_Five, m_Six, m_Seven, m_Eight, m_Nine, m_Ten, m_Esc;

    public PlayerInputControl()
    {
        m_Move = m_PlayerInput.AddAction("Move", InputActionType.Value);
        // Move gets two 2DVector composites. The arrow one has only Left and Right parts, so it
        // yields x alone. The WASD one normalizes by default, so holding W and D gives about
        // (0.707, 0.707), not (1, 1).
        m_Move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        m_Move.AddCompositeBinding("2DVector")
            .With("Left", "<Keyboard>/leftArrow")
            .With("Right", "<Keyboard>/rightArrow");
        m_Run = Button("Run", "leftShift");
        m_Jump = Button("Jump", "space");
        m_Evade = Button("Evade", "k");
        m_Appel = Button("Appel", "l");
        m_Flower = Button("Flower", "f");
        m_One = Button("One", "1");
        m_Two = Button("Two", "2");
        m_Three = Button("Three", "3");
        m_Four = Button("Four", "4");
        m_Five = Button("Five", "5");
        m_Six = Button("Six", "6");
        m_Seven = Button("Seven", "7");
        m_Eight = Button("Eight", "8");
        m_Nine = Button("Nine", "9");
        // Ten is read from the 0 key, which comes after 9 on the number row.
        m_Ten = Button("Ten", "0");
        m_Esc = Button("Esc", "escape");
    }

    /// <summary>
    /// Each call adds a new action to the shared map, so it belongs in the constructor only, and
    /// every name passed in must be distinct within the map.
    /// </summary>
    private InputAction Button(string name, string key) =>
        m_PlayerInput.AddAction(name, InputActionType.Button, "<Keyboard>/" + key);

    public void Enable() => m_PlayerInput.Enable();
    public void Disable() => m_PlayerInput.Disable();

    /// <summary>
    /// A fresh struct is made on every read, but it holds only the wrapper, so each copy reaches
    /// the same InputAction objects.
    /// </summary>
    public PlayerInputActions PlayerInput => new PlayerInputActions(this);

    public struct PlayerInputActions
    {
        private readonly PlayerInputControl m_Wrapper;
        public PlayerInputActions(PlayerInputControl wrapper) { m_Wrapper = wrapper; }
        public InputAction Move => m_Wrapper.m_Move;
        public InputAction Run => m_Wrapper.m_Run;
        public InputAction Jump => m_Wrapper.m_Jump;
        public InputAction Evade => m_Wrapper.m_Evade;
        public InputAction Appel => m_Wrapper.m_Appel;
        public InputAction Flower => m_Wrapper.m_Flower;
        public InputAction One => m_Wrapper.m_One;
        public InputAction Two => m_Wrapper.m_Two;
        public InputAction Three => m_Wrapper.m_Three;
        public InputAction Four => m_Wrapper.m_Four;
        public InputAction Five => m_Wrapper.m_Five;
        public InputAction Six => m_Wrapper.m_Six;
        public InputAction Seven => m_Wrapper.m_Seven;
        public InputAction Eight => m_Wrapper.m_Eight;
        public InputAction Nine => m_Wrapper.m_Nine;
        public InputAction Ten => m_Wrapper.m_Ten;
        public InputAction Esc => m_Wrapper.m_Esc;
        /// <summary>
        /// This toggles the whole map, exactly as the wrapper's own Enable and Disable do.
        /// </summary>
        public void Enable() => m_Wrapper.m_PlayerInput.Enable();
        public void Disable() => m_Wrapper.m_PlayerInput.Disable();
    }
}
