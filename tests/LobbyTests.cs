/*
 * Opens the lobby with Lobby() and checks the start menu through Play.Do. The tests cover the
 * version text, switching between the new game and load game boxes, and checking new world names
 * against the world folder. They also cover options written to Settings.rgd and read back when the
 * options are reopened, and the result of the key check when there is no key file.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class LobbyTests
{
    [Fact]
    public void StartMenuShowsTheVersionAndSwitchesBoxes()
    {
        Lobby();
        string shown = Do("show");
        Assert.Contains("VersionText = \"Version", shown);

        Do("click " + Menu + "MainButtons/NewGameButton");
        Assert.Contains("boxes: NewGameBox", Do("show"));
        Do("click " + Menu + "MainButtons/LoadGameButton");
        Assert.Contains("boxes: LoadGameBox", Do("show"));
    }

    [Fact]
    public void NewWorldNamesAreChecked()
    {
        Lobby();
        Do("click " + Menu + "MainButtons/NewGameButton");
        Button create = Find<Button>(Menu + "NewGameBox/CreateButton");
        Assert.False(create.interactable);

        // A name containing a slash keeps Create disabled.
        Do("type " + Menu + "NewGameBox/NameInput bad/name");
        Assert.False(create.interactable);

        // An empty Taken.rgd in the world folder makes that name count as already used. The file
        // is deleted at the end of the test.
        Directory.CreateDirectory(SaveAndLoad.WorldPath);
        File.WriteAllBytes(Path.Combine(SaveAndLoad.WorldPath, "Taken.rgd"), new byte[0]);
        Do("type " + Menu + "NewGameBox/NameInput Taken");
        Assert.False(create.interactable);

        Do("type " + Menu + "NewGameBox/NameInput Fresh");
        Assert.True(create.interactable);
        File.Delete(Path.Combine(SaveAndLoad.WorldPath, "Taken.rgd"));
    }

    [Fact]
    public void OptionsAreSavedAndReadBackOnOpen()
    {
        Lobby();
        string controls = "Settings/OptionsCanvas/Panel/Controls/";
        Do("click " + Menu + "MainButtons/OptionsButton");
        Do("set " + controls + "Sensitivity 2.5");
        Do("set " + controls + "InvertY true");
        Do("set Settings/OptionsCanvas/Panel/Graphics/WaterQuality 1");
        Slider sensitivity = Find<Slider>(controls + "Sensitivity");
        Toggle invert = Find<Toggle>(controls + "InvertY");
        Dropdown water = Find<Dropdown>("Settings/OptionsCanvas/Panel/Graphics/WaterQuality");
        Do("click Settings/OptionsCanvas/Panel/CloseButton");
        Assert.True(File.Exists(SaveAndLoad.PlayerPath + "Settings.rgd"));

        // The controls are changed directly after saving, and the options are then reopened.
        // Reading back 2.5, on and 1 in place of 1, off and 2 shows that the values come from the
        // saved file.
        sensitivity.value = 1f;
        invert.isOn = false;
        water.value = 2;
        Do("click " + Menu + "MainButtons/OptionsButton");
        Assert.Equal(2.5f, sensitivity.value);
        Assert.True(invert.isOn);
        Assert.Equal(1, water.value);
        Do("click Settings/OptionsCanvas/Panel/CloseButton");
    }

    [Fact]
    public void KeyCheckAnswersNoKeysAvailableWithoutAKeyFile()
    {
        Lobby();
        SteamKeyValidity check = new GameObject("KeyCheck").AddComponent<SteamKeyValidity>();
        Assert.Equal(SteamKeyResult.NoKeysAvailable, check.CheckKey("ABCDE-FGHIJ-KLMNO"));
        Object.Destroy(check.gameObject);
    }
}
