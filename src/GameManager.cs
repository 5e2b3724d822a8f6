/*
 * Runs one game session. It counts down in the Starting state, then switches to Playing and starts
 * the event manager and the start animation. Input actions change four selection counters. When a
 * box reaches the score trigger, its GameBoxEvent is compared with those counters: a match adds
 * 1000 points, a mismatch costs a life, and the counters go back to zero either way. At zero lives
 * the state becomes Finished, the results screen is shown and every event is reset. ScrambleInputs
 * and ResetInputs swap the Plus and Less handlers for chosen shapes and later restore them.
 */
using System.Collections;
using TMPro;
using Animations;
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.InputSystem;

public class GameManager : MonoBehaviour, MMEventListener<GameBoxEvent>
{
    [Header("Input")] 
    [SerializeField] private PlayerInput playerInput;
    
    [Header("Session")]
    [SerializeField] private int countdownTime;
    /// <summary>
    /// score and lives are serialized, so the inspector sets their starting values.
    /// </summary>
    [SerializeField] private int score;
    [SerializeField] private int lives = 3;

    [Header("Player Selection Variables")]
    [SerializeField] private int selectedTriangles;
    [SerializeField] private int selectedSquares;
    [SerializeField] private int selectedCircles;
    [SerializeField] private int selectedStars;
    
    
    [Header("Gameplay UI")]
    [SerializeField] private TextMeshProUGUI scoreLabel;
    [SerializeField] private TextMeshProUGUI mistakesLabel;
    [SerializeField] private TextMeshProUGUI selectedTrianglesLabel;
    [SerializeField] private TextMeshProUGUI selectedSquaresLabel;
    [SerializeField] private TextMeshProUGUI selectedCirclesLabel;
    [SerializeField] private TextMeshProUGUI selectedStarsLabel;
    [SerializeField] private UIAnimation gameStartAnimation;
    
    [Header("Results UI")]
    [SerializeField] private GameObject resultsScreen;
    
    [SerializeField] private GameObject triangleInputPlus;
    [SerializeField] private GameObject triangleInputLess;
    [SerializeField] private GameObject squareInputPlus;
    [SerializeField] private GameObject squareInputLess;
    [SerializeField] private GameObject circleInputPlus;
    [SerializeField] private GameObject circleInputLess;
    [SerializeField] private GameObject starInputPlus;
    [SerializeField] private GameObject starInputLess;



    [SerializeField] private EventManager eventManager;


    private InputAction trianglePlusAction;
    private InputAction triangleLessAction;
    private InputAction squarePlusAction;
    private InputAction squareLessAction;
    private InputAction circlePlusAction;
    private InputAction circleLessAction;
    private InputAction starPlusAction;
    private InputAction starLessAction;
    
    /// <summary>
    /// These flags record which pairs are swapped, so that ResetInputs undoes exactly those pairs.
    /// </summary>
    private bool triangleScramble = false;
    private bool squareScramble = false;
    private bool circleScramble = false;
    private bool starScramble = false;
    
    
    public MMStateMachine<GameState> StateMachine { get; private set; }
   
    private void Awake()
    {
        // The true argument makes state changes send MMStateChangeEvent<GameState>, which the belt
        // and the boxes listen for.
        StateMachine = new MMStateMachine<GameState>(gameObject, true);

        // These names must match the action asset, since the asset's string indexer throws for a
        // missing action.
        trianglePlusAction = playerInput.actions["Triangle Plus"];
        // Handlers are attached to started, so each press changes a counter once.
        trianglePlusAction.started += AddTriangle;
        
        triangleLessAction = playerInput.actions["Triangle Less"];
        triangleLessAction.started += SubtractTriangle;
        
        squarePlusAction = playerInput.actions["Square Plus"];
        squarePlusAction.started += AddSquare;
        
        squareLessAction = playerInput.actions["Square Less"];
        squareLessAction.started += SubtractSquare;
        
        circlePlusAction = playerInput.actions["Circle Plus"]; 
        circlePlusAction.started += AddCircles;
        
        circleLessAction = playerInput.actions["Circle Less"];
        circleLessAction.started += SubtractCircles;
        
        starPlusAction = playerInput.actions["Star Plus"];
        starPlusAction.started += AddStars;
        
        starLessAction = playerInput.actions["Star Less"];
        starLessAction.started += SubtractStars;
    }

    private void Start()
    {
        // Starting is set first. The belt ignores it, so no box appears during the countdown.
        StateMachine.ChangeState(GameState.Starting);
        StartCoroutine(CountdownToZero());
    }
    
    private void OnEnable()
    {
        this.MMEventStartListening<GameBoxEvent>();
    }

    private void OnDisable()
    {
        this.MMEventStopListening<GameBoxEvent>();
    }
    
    /// <summary>
    /// Waits one second per step. For example, a countdownTime of 3 logs 2, 1 and 0 and then starts
    /// play. A value of 0 or less switches to Playing on the first run of the coroutine without
    /// waiting.
    /// </summary>
    private IEnumerator CountdownToZero()
    {
        int currentTime = countdownTime;

        while (currentTime > 0)
        {
            yield return new WaitForSeconds(1f);
            currentTime--;
            Debug.Log("Time remaining: " + currentTime);
        }
        
        Debug.Log("Countdown Complete");
        // The Playing change spawns the first box on the belt, and then timed events begin.
        StateMachine.ChangeState(GameState.Playing);
        eventManager.StartManager();
        gameStartAnimation.Animate();
        UpdateUI();
    }

    public void AddTriangle(InputAction.CallbackContext context)
    {
        selectedTriangles++;
        UpdateUI() ;
    }
    
    public void SubtractTriangle(InputAction.CallbackContext context)
    {
        // Selection counters never go below zero and have no upper limit.
        if(selectedTriangles == 0)
            return;
        selectedTriangles--;
        UpdateUI() ;
    }
    
    public void AddSquare(InputAction.CallbackContext context)
    {
        selectedSquares++;
        UpdateUI() ;
    }
    
    public void SubtractSquare(InputAction.CallbackContext context)
    {
        if (selectedSquares == 0)
            return;
        selectedSquares--;
        UpdateUI() ;
    }
    
    public void AddCircles(InputAction.CallbackContext context)
    {
        selectedCircles++;
        UpdateUI() ;
    }
    
    public void SubtractCircles(InputAction.CallbackContext context)
    {
        if (selectedCircles == 0)
            return;
        selectedCircles--;
        UpdateUI() ;
    }
    
    public void AddStars(InputAction.CallbackContext context)
    {
        selectedStars++;
        UpdateUI() ;
    }
    
    public void SubtractStars(InputAction.CallbackContext context)
    {
        if (selectedStars == 0)
            return;
        selectedStars--;
        UpdateUI() ;
    }

    /// <summary>
    /// Swaps exactly one of the triangle and square pairs and one of the circle and star pairs,
    /// each picked by a coin flip. Each swap moves the Add and Subtract handlers between the Plus
    /// and Less actions, sets that pair's flag, and swaps the two on-screen buttons so they match
    /// the new bindings.
    /// </summary>
    public void ScrambleInputs()
    {
        if (D2DiceRoll())
        {
            Debug.Log("Triangle Inverted");
            trianglePlusAction.started -= AddTriangle;
            triangleLessAction.started -= SubtractTriangle;
            
            trianglePlusAction.started += SubtractTriangle;
            triangleLessAction.started += AddTriangle;
            triangleScramble = true;
            SwapChildOrder(triangleInputPlus.transform, triangleInputLess.transform);
        }
        else
        {
            Debug.Log("Square Inverted");
            squarePlusAction.started -= AddSquare;
            squareLessAction.started -= SubtractSquare;
            
            squarePlusAction.started += SubtractSquare;
            squareLessAction.started += AddSquare;
            squareScramble = true;
            SwapChildOrder(squareInputPlus.transform, squareInputLess.transform);
        }
        
        if (D2DiceRoll())
        {
            Debug.Log("Circles Inverted");
            circlePlusAction.started -= AddCircles;
            circleLessAction.started -= SubtractCircles;
            
            circlePlusAction.started += SubtractCircles;
            circleLessAction.started += AddCircles;
            circleScramble = true;
            SwapChildOrder(circleInputPlus.transform, circleInputLess.transform);
        }
        else
        {
            Debug.Log("Stars Inverted");
            starPlusAction.started -= AddStars;
            starLessAction.started -= SubtractStars;
            
            starPlusAction.started += SubtractStars;
            starLessAction.started += AddStars;
            starScramble = true;
            SwapChildOrder(starInputPlus.transform, starInputLess.transform);

        }
    }

    /// <summary>
    /// For each flagged pair, moves the handlers back, clears the flag, and swaps the buttons again
    /// to restore their order. Pairs that are not flagged are left untouched.
    /// </summary>
    public void ResetInputs()
    {
        Debug.Log("Reseting Inputs");
        if (triangleScramble)
        {
            trianglePlusAction.started -= SubtractTriangle;
            triangleLessAction.started -= AddTriangle;
            
            trianglePlusAction.started += AddTriangle;
            triangleLessAction.started += SubtractTriangle;
            triangleScramble = false;
            SwapChildOrder(triangleInputPlus.transform, triangleInputLess.transform);
        }

        if (squareScramble)
        {
            squarePlusAction.started -= SubtractSquare;
            squareLessAction.started -= AddSquare;
            
            squarePlusAction.started += AddSquare;
            squareLessAction.started += SubtractSquare;
            squareScramble = false;
            SwapChildOrder(squareInputPlus.transform, squareInputLess.transform);
        }
        
        if (circleScramble)
        {
            circlePlusAction.started -= SubtractCircles;
            circleLessAction.started -= AddCircles;
             
            circlePlusAction.started += AddCircles;
            circleLessAction.started += SubtractCircles;
            circleScramble = false;
            SwapChildOrder(circleInputPlus.transform, circleInputLess.transform);

        }
        if (starScramble)
        {
            starPlusAction.started -= SubtractStars;
            starLessAction.started -= AddStars;
             
            starPlusAction.started += AddStars;
            starLessAction.started += SubtractStars;
            starScramble = false;
            SwapChildOrder(starInputPlus.transform, starInputLess.transform);

        }
    }

    /// <summary>
    /// The integer Range excludes its maximum, so this is true with even odds.
    /// </summary>
    private bool D2DiceRoll()
    {
        return Random.Range(0, 2) == 1;
    }

    /// <summary>
    /// Both transforms must share a parent. For example, with siblings [A, X, C], moving A to index
    /// 2 gives [X, C, A], and then moving C to index 0 gives [C, X, A], so the two swap places and
    /// the siblings between them keep their order.
    /// </summary>
    private void SwapChildOrder(Transform child1, Transform child2) {
        int index1 = child1.GetSiblingIndex();
        int index2 = child2.GetSiblingIndex();
        
        child1.SetSiblingIndex(index2);
        child2.SetSiblingIndex(index1);
    }

    /// <summary>
    /// Rewrites all six labels from the current fields.
    /// </summary>
    private void UpdateUI()
    {
        scoreLabel.text = $"{score}";
        mistakesLabel.text = $"{lives}";
        selectedTrianglesLabel.text = $"{selectedTriangles}";
        selectedSquaresLabel.text = $"{selectedSquares}";
        selectedCirclesLabel.text = $"{selectedCircles}";
        selectedStarsLabel.text = $"{selectedStars}";
    }


    
    private void UpdateGameState()
    {
        // Each mistake takes one life, so starting from a positive count this fires on the mistake
        // that reaches zero.
        if (lives == 0)
        {
            Debug.Log("GAME OVER");
            // The state change comes first so the boxes and the belt react to Finished.
            // EndGameReset then restores any scrambled inputs through the inverted-controls event.
            StateMachine.ChangeState(GameState.Finished);
            resultsScreen.SetActive(true);
            eventManager.EndGameReset();
        }
    }

    public void OnMMEvent(GameBoxEvent evt)
    {
        if (evt.EventType == GameBoxEventType.CheckScorePoint)
        {
            // All four counts must match exactly. A box with 2 triangles and 1 circle scores only
            // against a selection of 2, 0, 1, 0. A selection of 2, 0, 0, 0 costs a life.
            if (selectedTriangles == evt.Triangles &&
                selectedCircles == evt.Circles &&
                selectedSquares == evt.Squares &&
                selectedStars == evt.Stars
                )
            {
                Debug.Log("Score Point!");
                score += 1000;
            }
            else
            {
                lives--;
            }

            // Runs after every checked box, hit or miss, so each box is judged against a fresh
            // selection.
            selectedTriangles = 0;
            selectedSquares = 0;
            selectedCircles = 0;
            selectedStars = 0;
            UpdateGameState();
            UpdateUI();
        }
    }
}
