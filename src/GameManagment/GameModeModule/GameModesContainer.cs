/*
 * Holds one prefab for each game mode and instantiates the requested one as a child of this
 * object. GetGameMode maps a GameModeType to its prefab, clones it and records the clone's
 * IGameMode component against its GameObject. DestroyGameMode uses that record to destroy the
 * whole object. A type with no assigned prefab, an unlisted type, or a clone without an IGameMode
 * component gives null.
 */
using System.Collections.Generic;
using GameManagment.GameModeModule.Enums;
using GameManagment.GameModeModule.TypeOfGameMode;
using GameModeModule.Interfaces;
using UnityEngine;

namespace GameManagment.GameModeModule
{
  public class GameModesContainer : MonoBehaviour
  {
    [ SerializeField ] private HotseatGameMode     _hotseatGameMode;
    [ SerializeField ] private VSComputerGameMode  _vsComputerGameMode;
    [ SerializeField ] private BirdsHuntGameMode   _birdsHuntGameMode;
    [ SerializeField ] private ApplesGameMode      _applesGameMode;
    [ SerializeField ] private PvPGameMode         _pvpGameMode;
    [ SerializeField ] private TournamentGameMode  _tournamentGameMode;
    [ SerializeField ] private PseudoPvpGameMode   _pseudoPvpGameMode;
    
    /// <summary>
    /// Maps each IGameMode handed out by GetGameMode to its clone's GameObject; only
    /// DestroyGameMode removes entries.
    /// </summary>
    private Dictionary< IGameMode, GameObject > _spawnedGameModes = new Dictionary< IGameMode, GameObject >();

    public HotseatGameMode HotseatGameMode => _hotseatGameMode;
    public VSComputerGameMode VsComputerGameMode => _vsComputerGameMode;
    public BirdsHuntGameMode HuntGameMode => _birdsHuntGameMode;
    public ApplesGameMode ApplesGameMode => _applesGameMode;
    public PvPGameMode PvpGameMode=> _pvpGameMode;
    public TournamentGameMode TournamentGameMode => _tournamentGameMode;
    public PseudoPvpGameMode PseudoPvpGameMode => _pseudoPvpGameMode;

    /// <summary>
    /// Every call makes a fresh clone. For example, AppleShooting clones _applesGameMode.gameObject
    /// and returns its ApplesGameMode component as an IGameMode.
    /// </summary>
    public IGameMode GetGameMode( GameModeType gameModeType )
    {
      GameObject gameModeObject = null;
      
      switch ( gameModeType )
      {
        case GameModeType.VsComputer:
          if ( _vsComputerGameMode != null )
          {
            gameModeObject = Instantiate( _vsComputerGameMode.gameObject );
          }
          break;
        case GameModeType.Hotseat:
          if ( _hotseatGameMode != null )
          {
            gameModeObject = Instantiate( _hotseatGameMode.gameObject );
          }
          break;
        case GameModeType.BirdsHunt:
          if ( _birdsHuntGameMode != null )
          {
            gameModeObject = Instantiate( _birdsHuntGameMode.gameObject );
          }
          break;
        case GameModeType.AppleShooting:
          if ( _applesGameMode != null )
          {
            gameModeObject = Instantiate( _applesGameMode.gameObject );
          }
          break;
        case GameModeType.PvP:
          if ( _pvpGameMode != null )
          {
            gameModeObject = Instantiate( _pvpGameMode.gameObject );
          }
          break;
        case GameModeType.Tournament:
          if ( _tournamentGameMode != null )
          {
            gameModeObject = Instantiate( _tournamentGameMode.gameObject );
          }
          break;
        case GameModeType.PseudoPvP:
          if ( _pseudoPvpGameMode != null )
          {
            gameModeObject = Instantiate( _pseudoPvpGameMode.gameObject );
          }
          break;
      }
      
      if ( gameModeObject != null )
      {
        gameModeObject.transform.parent = transform;
        IGameMode gameMode = gameModeObject.GetComponent< IGameMode >();
        if ( gameMode != null )
        {
          _spawnedGameModes.Add( gameMode, gameModeObject );
          return gameMode;
        }
      }

      return null;
    }
    
    /// <summary>
    /// Modes this container did not create are ignored. Destroying the GameObject also triggers
    /// OnDestroy on the mode component.
    /// </summary>
    public void DestroyGameMode( IGameMode gameMode )
    {
      if ( _spawnedGameModes.ContainsKey( gameMode ) )
      {
        Destroy( _spawnedGameModes[gameMode] );
        _spawnedGameModes.Remove( gameMode );
      }
    }
  }
}
