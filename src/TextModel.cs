/*
 * Loads game text from CSV resources at startup and serves it by key. Awake stores the singleton
 * and loads eight TextAssets; each parser splits its text into a grid with CSVReader and builds a
 * cache of copy objects, wrapping or paging strings to lengths from Config. Getters look up these
 * caches by enum names, such as the current arena or an enemy type. When a resource fails to load,
 * its cache stays null; some getters then return marker strings, while direct lookups need the
 * data to be present.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TextModel : MonoBehaviour {
	/// <summary>
	/// Paths under a Resources folder, given without a file extension as Resources.Load expects.
	/// </summary>
	public const string INTRO = "CSV/7StylesText%20-%20Intro";
    public const string LEVELS = "CSV/7StylesText%20-%20Levels";
	public const string OVERWHELMED = "CSV/7StylesText%20-%20Overwhelmed";
	public const string POWERS = "CSV/7StylesText%20-%20Powers";
	public const string TUTORIAL = "CSV/7StylesText%20-%20Tutorial";
    public const string FLAGS = "CSV/7StylesText%20-%20Flags";
    public const string ENEMYINTRO = "CSV/7StylesText%20-%20EnemyIntros";
    public const string PAUSEMESSAGES = "CSV/7StylesText%20-%20PauseMessages";

	public static TextModel Instance;

	private Dictionary<string, OverwhelmedCopyVO> _overwhelmedCopy;
	private Dictionary<string, PowerCopyVO> _powersCopy;
    private Dictionary<string, LevelCopyVO> _levelsCopy;
    private Dictionary<string, PauseCopyVO> _pauseCopy;
    private TutorialCopyVO[] _tutorialCopy;
    /// <summary>
    /// Maps each flag message to how many times it has been shown; GetRandomFlagMessage reads and
    /// increments these counts.
    /// </summary>
    private Dictionary<FlagsCopyVO, int> _flagsCopy;
    private Dictionary<string, EnemyIntroCopyVO> _enemyIntroCopy;
	private string[] _introCopy;

	private void Awake(){
		Instance = this;
        LoadTextData(PAUSEMESSAGES, SetupPauseCopy);
        LoadTextData(INTRO, SetupIntroCopy);
		LoadTextData(OVERWHELMED, SetupOverwhelmedCopy);
		LoadTextData(POWERS, SetupPowersCopy);
		LoadTextData(LEVELS, SetupLevelsCopy);
		LoadTextData(TUTORIAL, SetupTutorialCopy);
        LoadTextData(ENEMYINTRO, SetupEnemyIntrosCopy);
        LoadTextData(FLAGS, SetupFlagsCopy);
	}

	public string[] GetIntroCopy() {
		return _introCopy;
	}

	/// <summary>
	/// version picks one of six text variants per level; if that variant has no pages, version is
	/// reset to 0 through the ref, so the caller also sees the fallback.
	/// </summary>
	public string[] GetOverwhelmedCopyForCurrentLevel(ref int version){
		string[] copy = _overwhelmedCopy[ArenaController.Instance.CurrentLevel.ToString()].copy[version];
		if (copy.Length < 1){
			version = 0; //failsafe for version control
			copy = _overwhelmedCopy[ArenaController.Instance.CurrentLevel.ToString()].copy[version];
		}
		return copy;
	}
	
	public string[] GetPowersCopy(StylesUnlocks power){
		return _powersCopy[power.ToString()].copy;
	}		
	
	public PowerCopyVO GetPowersVO(StylesUnlocks power){
		return _powersCopy[power.ToString()];
	}
    public string GetPauseCopyForLevel(ArenaController.ArenaNumber currentLevel){
        // Endless mode gets a weighted random flag message instead of level pause text.
        if (currentLevel == ArenaController.ArenaNumber.EndlessModeLevel) {
            return GetRandomFlagMessage();
        }
                                                       
        // The mobile branch checks each lookup step and returns a marker string on a miss; the
        // desktop branch indexes directly.
        if (Config.IsMobile()){
            if (_pauseCopy != null) {
                if (_pauseCopy.ContainsKey(currentLevel.ToString())) {
                    if (_pauseCopy[currentLevel.ToString()] != null) {
                        return _pauseCopy[currentLevel.ToString()].mobileCopy;
                    } else {
                        return "No Copy";
                    }   
                } else {
                    return "No Key";
                }
            } else {
                return "No Dictionary";
            }
        } else {
            return _pauseCopy[currentLevel.ToString()].desktopCopy;
        }
    }
    public string[] GetLevelCompleteCopy(bool perfect, int level){
        // The int is cast to the arena enum and its name is used as the key; an unknown key yields
        // a placeholder VO whose single page names the key tried, so the miss shows on screen.
        ArenaController.ArenaNumber arenaNumber = (ArenaController.ArenaNumber)level;
        LevelCopyVO vo;
        if (_levelsCopy.ContainsKey(arenaNumber.ToString())) {
            vo = _levelsCopy[arenaNumber.ToString()];
        } else {
            vo = new LevelCopyVO();
            vo.key = "FAIL";
            vo.name = "FAIL";
            vo.completeCopy = new string[] {"FAIL TO FIND COMPLETE COPY: USED KEY " + arenaNumber.ToString()};
            vo.perfectCopy = new string[] { "FAIL TO FIND PERFECT COPY: USED KEY " + arenaNumber.ToString() };
        }
        
		if (perfect){
			return vo.perfectCopy;
		} else {
			return vo.completeCopy;
		}
	}

    public string GetCurrentLevelTitle() {
        return _levelsCopy[ArenaController.Instance.CurrentLevel.ToString()].name;
    }

    public string GetLevelTitle(ArenaController.ArenaNumber level) {
        return _levelsCopy[level.ToString()].name;
    }

	public TutorialCopyVO GetTutorialCopyForIndex(int index){
		return _tutorialCopy[index];
	}

    internal string GetRandomFlagMessage() {
        // Orders messages by times shown, least shown first.
        FlagsCopyVO[] flags = _flagsCopy.Keys.OrderBy(n => _flagsCopy[n]).ToArray();
        float toN = UnityEngine.Random.Range(0.0f, 1.0f);
        // Squaring skews the uniform value toward 0, which favours the least-shown messages: 0.5
        // becomes 0.25, so with 8 messages index 2 is picked.
        toN = (Mathf.Pow(toN, 2));
        // Random.Range with floats can return 1.0, which would give index Length, so the result is
        // clamped to the last index.
        int rand = Mathf.Min((int)(toN * flags.Length), flags.Length - 1);
        // Counting the pick moves it later in the next ordering, which spreads messages out over
        // time.
        _flagsCopy[flags[rand]]++;
        return flags[rand].adviceText;
    }

    public string GetEnemyName(MobDirector.EnemyType enemyType) {
        if (_enemyIntroCopy != null) {
            if (_enemyIntroCopy.ContainsKey(enemyType.ToString())) {
                if (_enemyIntroCopy[enemyType.ToString()].name != null) {
                    return _enemyIntroCopy[enemyType.ToString()].name;
                } else {
                    return "No enemy name string";
                }
            } else {
                return "No enemy name key for: " + enemyType.ToString();
            }
        } else {
            return "No enemy type copy. Failed to load?";
        }
    }

    public string GetQuickTipForEnemy(MobDirector.EnemyType enemyType) {
        if (Config.IsMobile()) {
            if (_enemyIntroCopy != null) {
                if (_enemyIntroCopy.ContainsKey(enemyType.ToString())) {
                    if (_enemyIntroCopy[enemyType.ToString()].quickTipMobile != null) {
                        return _enemyIntroCopy[enemyType.ToString()].quickTipMobile;
                    } else {
                        return "No enemy tip string";
                    }
                } else {
                    return "No enemy tip key for: " + enemyType.ToString();
                }
            } else {
                return "No enemy tip copy. Failed to load?";
            }
        } else {
            return _enemyIntroCopy[enemyType.ToString()].quickTipDesktop;
        }
    }
	
    private void SetupIntroCopy(string data){
        string[,] grid = CSVReader.SplitCsvGrid(data);
                
        List<string> pages = new List<string>();
		// Grids are indexed [column, row]. Rows start at 1 to skip the header and stop before the
		// final row, so the pages come from column 0 of rows 1 to count-2.
		for (int b = 1; b < grid.GetLength(1) - 1; b++){
			string copy;
            copy = grid[0, b];
			copy = copy.LineBreaks(Config.CUTSCENE_LINE_LENGTH);
            pages.Add(copy);
		}
		_introCopy = pages.ToArray();
	}	
	
	private void SetupTutorialCopy(string data){
        string[,] grid = CSVReader.SplitCsvGrid(data);
        // Slot b-1 receives row b, so tutorial indices start at 0 for the first data row.
        _tutorialCopy = new TutorialCopyVO[grid.GetLength(1)-1];
		for (int b = 1; b < grid.GetLength(1) - 1; b++){
			TutorialCopyVO vo = new TutorialCopyVO();
			vo.copy = grid[0,b];
            vo.copy = vo.copy.LineBreaks(Config.TUTORIAL_LINE_LENGTH);
			vo.fail = grid[1,b];
            vo.fail = vo.fail.LineBreaks(Config.TUTORIAL_LINE_LENGTH);
            // Column 3 holds the mobile text; column 2 is not read.
            vo.mobileCopy = grid[3, b];
            vo.mobileCopy = vo.mobileCopy.LineBreaks(Config.TUTORIAL_LINE_LENGTH);
			_tutorialCopy[b-1] = vo;
		}
	}
	
	private void SetupOverwhelmedCopy(string data){
		string[,] grid = CSVReader.SplitCsvGrid(data);
       
		_overwhelmedCopy = new Dictionary<string, OverwhelmedCopyVO>();
		for (int b = 1 ; b < grid.GetLength (1) - 1; b ++){
			OverwhelmedCopyVO vo = new OverwhelmedCopyVO();
			vo.key = grid[0,b];



			// Six variant columns, 1 through 6, are each split into pages;
			// GetOverwhelmedCopyForCurrentLevel indexes them by version.
			vo.copy = new string[6][];

            for (int i = 0; i < 6; i++) {
                // Null cells become empty strings before PageBreaks, so it never receives null.
                if (grid[i+1, b] == null) {
                    grid[i + 1, b] = string.Empty;
                }

                vo.copy[i] = grid[i + 1, b].PageBreaks(Config.CUTSCENE_PAGE_LENGTH);                
            }

            _overwhelmedCopy.Add(vo.key, vo);
		}
	}    
	
	private void SetupPowersCopy(string data){
		string[,] grid = CSVReader.SplitCsvGrid(data);
        
		_powersCopy = new Dictionary<string, PowerCopyVO>();

		for (int b = 1; b < grid.GetLength (1) - 1; b ++){
			PowerCopyVO vo = new PowerCopyVO();
			vo.key = grid[0,b];
			vo.name = grid[1,b];
            // Body text is wrapped to the power line length, then passed to PageBreaks with 4.
            vo.copy = grid[2, b].LineBreaks(Config.POWERS_LINE_LENGTH).PageBreaks(4);
            vo.description = grid[3, b].LineBreaks(Config.POWERS_LINE_LENGTH);
			_powersCopy.Add(vo.key, vo);
		}
	}
	
	private void SetupLevelsCopy(string data){
		string[,] grid = CSVReader.SplitCsvGrid(data);
        
		_levelsCopy = new Dictionary<string, LevelCopyVO>();
		for (int b = 1 ; b < grid.GetLength (1) - 1; b ++){
			LevelCopyVO vo = new LevelCopyVO();
			vo.key = grid[0,b];
			vo.name = grid[1,b];
			vo.completeCopy = grid[2,b].PageBreaks(Config.CUTSCENE_PAGE_LENGTH);
			vo.perfectCopy = grid[3,b].PageBreaks (Config.CUTSCENE_PAGE_LENGTH);
            _levelsCopy.Add(vo.key, vo);
		}
	}

    private void SetupPauseCopy(string data) {
        string[,] grid = CSVReader.SplitCsvGrid(data);

        _pauseCopy = new Dictionary<string, PauseCopyVO>();
        for (int b = 1; b < grid.GetLength(1) - 1; b++) {
            PauseCopyVO vo = new PauseCopyVO();            
            vo.key = grid[0, b];
            // Pause text is wrapped with a fixed length of 55 on both platforms.
            vo.desktopCopy = grid[1, b].LineBreaks(55);
            vo.mobileCopy = grid[2, b].LineBreaks(55);
            _pauseCopy.Add(vo.key, vo);
        }
    }

    private void SetupFlagsCopy(string data) {
        string[,] grid = CSVReader.SplitCsvGrid(data);

        _flagsCopy = new Dictionary<FlagsCopyVO, int>();
        // Flag rows start at 0, so the first row is used as a message too; every message starts
        // with a shown count of 0.
        for (int b = 0; b < grid.GetLength(1) - 1; b++) {
            FlagsCopyVO vo = new FlagsCopyVO();
            vo.adviceText = grid[0, b].LineBreaks(Config.FLAGS_MESSAGE_LINE_LENGTH);
            _flagsCopy.Add(vo, 0);
        }

        // The dictionary is replaced with the result of Shuffled before any counts change.
        _flagsCopy = _flagsCopy.Shuffled();
    }
    private void SetupEnemyIntrosCopy(string data) {
        string[,] grid = CSVReader.SplitCsvGrid(data);

        _enemyIntroCopy = new Dictionary<string, EnemyIntroCopyVO>();
        for (int b = 1; b < grid.GetLength(1) - 1; b++) {
            EnemyIntroCopyVO vo = new EnemyIntroCopyVO();
            vo.key = grid[0, b];
            vo.name = grid[1, b];
            vo.quickTipDesktop = grid[2, b];
            vo.quickTipMobile = grid[3, b];
            // Dictionary.Add throws on a repeated key, here and in the other keyed parsers, so
            // each key column must be unique.
            _enemyIntroCopy.Add(vo.key, vo);
        }
    }
       
    private void LoadTextData(string filepath, Action<string> parserMethod){
        TextAsset textAsset = Resources.Load(filepath, typeof(TextAsset)) as TextAsset;

		// A missing resource is logged and its parser is skipped, which leaves that cache null.
		if (textAsset != null){
            parserMethod(textAsset.text);
        } else {
            Debug.Log("Failed to load " + filepath);
        }
	}
}

public class EnemyIntroCopyVO {
    public string key;
    public string name;
    public string quickTipDesktop;
    public string quickTipMobile;
}
/// <summary>
/// Has no Equals override, so as a dictionary key each instance is matched by reference.
/// </summary>
public class FlagsCopyVO {
    public string adviceText;
}

public class LevelCopyVO {
	public string key;
	public string name;
	public string[] completeCopy;
	public string[] perfectCopy;
}

/// <summary>
/// copy holds six variants, each an array of pages.
/// </summary>
public class OverwhelmedCopyVO {
	public string key;
	public string[][] copy;
}

public class PauseCopyVO {
	public string key;
	public string desktopCopy;
    public string mobileCopy;
}

public class PowerCopyVO {
	public string key;
	public string name;
	public string[] copy;
	public string description;
}

public class TutorialCopyVO {
	public string copy;
    public string mobileCopy;
	public string fail;
}
