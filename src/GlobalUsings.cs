// The code names iTween's ease and loop enums without the class prefix.
global using EaseType = iTween.EaseType;
global using LoopType = iTween.LoopType;
