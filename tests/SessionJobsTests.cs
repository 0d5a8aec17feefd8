/*
 * Runs the game's session features end to end: this process's own game is driven through the
 * static Play helpers, and extra copies of the game are started as child processes and driven by
 * text commands. Instance starts one such copy with its own Steam id and data folder, sends it
 * commands, and reads back what it prints up to an end mark. Host, Pair and the Until overloads
 * build on Instance to create worlds, join them, and keep two games running side by side until an
 * expected text appears. Multiplayer tests pair a host with a client, while the single-process
 * tests drive this process's game directly and check its state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Steamworks;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static Play;

public class SessionJobsTests
{
    /// <summary>
    /// Path of the raft pivot that placed blocks, players and thrown objects sit under, so finds
    /// and looks below it reach built things.
    /// </summary>
    const string Locked = "Raft/Buoyancy/BuoyancyPivot/LockedPivot";
    /// <summary>
    /// Prefix of the pause menu's buttons and of its yes/no confirmation panel.
    /// </summary>
    const string Pause = "Canvas/PauseMenu/PausePanel/";
    /// <summary>
    /// Prefix of a hotbar slot; the slot index is appended, as in HotSlot + "2".
    /// </summary>
    const string HotSlot = "Canvas/HotbarParent/Hotbar(Clone)/HotSlots/HotSlot: ";
    // Steam IDs (and so P2P ports) of this test process's own start processes, apart from other test runs.
    static readonly int FirstId = 43000 + Environment.ProcessId % 7000 * 3;
    /// <summary>
    /// Three consecutive ids per test process: % and * bind left to right, so ProcessId 12345 gives
    /// 12345 % 7000 = 5345, times 3 = 16035, plus 43000 = 59035 for the host, 59036 for the client
    /// and 59037 for the third.
    /// </summary>
    static readonly string HostId = FirstId.ToString(), ClientId = (FirstId + 1).ToString(), ThirdId = (FirstId + 2).ToString();

    /// <summary>Another start process on this machine, played through its standard input and output.</summary>
    sealed class Instance : IDisposable
    {
        /// <summary>
        /// The child game's process; its standard input carries the commands and its standard
        /// output carries the answers.
        /// </summary>
        readonly Process process;
        /// <summary>
        /// Output lines are added here by the output event on a background thread, and Read takes
        /// them one at a time, so lines printed before Read is called are kept.
        /// </summary>
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        public readonly string Id;

        /// <summary>
        /// The settings are passed through as extra launch arguments, for example "--cheats" or the
        /// connect argument.
        /// </summary>
        public Instance(string id, params string[] settings)
        {
            Id = id;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            // Each id gets its own data folder, deleted first so every run starts with no saves or
            // user files left over from an earlier run.
            string data = Path.Combine(Data, "net-" + id);
            if (Directory.Exists(data)) Directory.Delete(data, true);
            foreach (string a in new[] { typeof(Launcher).Assembly.Location, "--steam-id", id, "--name", "P" + id, "--data", data }.Concat(settings))
                start.ArgumentList.Add(a);
            // Every instance and this process share the same steam folder, so the games can see
            // one another.
            start.Environment["STEAM_SHARED"] = Path.Combine(Data, "steam"); // as this process's game (Play)
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            // Error output is read and discarded so that it never piles up unread in its pipe.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        // An unknown command answers with an error line naming it: the end mark of each answer.
        public void Send(string command) => process.StandardInput.Write(command + "\n__end\n");

        /// <summary>What the commands sent printed, up to the end mark.</summary>
        public string Read()
        {
            // Collects every line printed before the end mark, so the caller gets the whole answer
            // to all the commands sent since the last Read.
            StringBuilder sb = new StringBuilder();
            // Each line may take up to 60 seconds to arrive. A longer gap ends the loop and
            // throws, showing whatever had been read so far.
            while (lines.TryTake(out string line, TimeSpan.FromSeconds(60)))
            {
                // The error line for the unknown "__end" command is the end mark, so it is left
                // out of the answer.
                if (line == "error: unknown command __end") return sb.ToString();
                sb.AppendLine(line);
            }
            throw new TimeoutException("instance " + Id + " stopped answering:\n" + sb);
        }

        /// <summary>
        /// Send followed by Read. Use it only when the instance will still be running to print the
        /// end mark.
        /// </summary>
        public string Do(string command) { Send(command); return Read(); }

        /// <summary>
        /// True if the process ended within the given number of milliseconds.
        /// </summary>
        public bool Exited(int ms) => process.WaitForExit(ms);

        public void Dispose()
        {
            // Closing standard input lets the child end on its own. The IOException is caught
            // because the child may already have exited and closed the pipe.
            try { process.StandardInput.Close(); } catch (IOException) { }
            // A child that has not ended after ten seconds is killed together with its own child
            // processes.
            if (!process.WaitForExit(10000)) process.Kill(true);
            process.Dispose();
        }
    }

    /// <summary>
    /// Starts an instance and creates a world called world from the main menu. The allowFriends
    /// flag sets the new-game box's friends toggle, and id defaults to HostId.
    /// </summary>
    static Instance Host(string world, bool allowFriends = true, string id = null, params string[] settings)
    {
        Instance host = new Instance(id ?? HostId, settings);
        // The commands are joined with newlines into one batch: open the new-game box, enter the
        // name, set the friends toggle, choose the Normal mode, create, wait one second, then show
        // the screen.
        string answer = host.Do("click " + Menu + "MainButtons/NewGameButton\ntype " + Menu + "NewGameBox/NameInput " + world
            + "\nset " + Menu + "NewGameBox/AllowFriends " + allowFriends + "\nclick " + Menu + "NewGameBox/NormalButton\nclick " + Menu + "NewGameBox/CreateButton\nwait 1\nshow");
        // A failed command prints an "error:" line, so no such line and a Game scene together mean
        // the world was created.
        Assert.DoesNotContain("error:", answer);
        Assert.Contains("scene: Game", answer);
        return host;
    }

    /// <summary>Runs both instances side by side until the watched one's answer to the look command passes; returns it.</summary>
    static string Until(Instance watched, Instance other, Func<string, bool> seen, string look = "show")
    {
        // At most 120 rounds of a quarter second each, which gives about 30 game seconds before
        // the method gives up.
        for (int i = 0; i < 120; i++)
        {
            // Both waits are sent before either answer is read, so the two games run at the same
            // time rather than one after the other.
            watched.Send("wait 0.25");
            other?.Send("wait 0.25");
            // These answers only signal that the wait has finished, so they are dropped.
            watched.Read();
            other?.Read();
            string answer = watched.Do(look);
            if (seen(answer)) return answer;
        }
        // The failure message carries one fresh answer to the look command so the last state can
        // be seen.
        throw new Xunit.Sdk.XunitException("never seen after " + look + ":\n" + watched.Do(look));
    }

    /// <summary>
    /// Shortcut for the common check that the answer contains a given text.
    /// </summary>
    static string Until(Instance watched, Instance other, string text, string look = "show") => Until(watched, other, s => s.Contains(text), look);

    /// <summary>Runs this process's game beside the other instance until what it shows holds the text; returns that.</summary>
    static string Until(Instance other, string text)
    {
        // Unlike the two-instance overloads, Do and other.Do each block until finished, so this
        // game and the other take turns rather than running together. The limit is again 120
        // rounds.
        for (int i = 0; i < 120; i++)
        {
            string shown = Do("show");
            if (shown.Contains(text)) return shown;
            other.Do("wait 0.25");
            Do("wait 0.25");
        }
        throw new Xunit.Sdk.XunitException("never seen " + text + ":\n" + Do("show"));
    }

    /// <summary>A host and a client that joined it through the launch argument Con:&lt;host id&gt;.</summary>
    static (Instance host, Instance client) Pair(string world, bool hostCheats = false, bool clientCheats = false)
    {
        // A host with cheats is created through Host's settings parameter, with friends allowed
        // and the default id.
        Instance host = hostCheats ? Host(world, true, null, "--cheats") : Host(world);
        // The client starts with the connect argument followed by the host's id, so it joins
        // straight from launch without using the join box.
        Instance client = clientCheats ? new Instance(ClientId, Dravelin_Network.CONNECT + host.Id, "--cheats") : new Instance(ClientId, Dravelin_Network.CONNECT + host.Id);
        // The pair is ready once the client lists the host's player (named "P" + id) among the
        // others.
        Until(client, host, "others: P" + host.Id);
        return (host, client);
    }

    [Fact]
    public void JoinFromTheJoinBoxGetsTheWorldAndPlaysBesideTheHost()
    {
        using Instance host = Host("Shared");
        using Instance client = new Instance(ClientId);
        // Opens the join box. The host's game then appears in the list as a button labelled with
        // the host's player name.
        client.Do("click " + Menu + "MainButtons/JoinGameButton");
        // The show answer prints one line per element as "path = description". This picks the line
        // of the host's row button.
        string row = Until(client, host, "button \"P" + HostId + "\"").Split('\n').First(l => l.Contains("button \"P" + HostId + "\""));
        // The text before " = " is the element's path, which is then clicked to select the host's
        // row.
        client.Do("click " + row.Trim().Split(" = ")[0]);
        client.Do("click " + Menu + "JoinGameBox/JoinButton");

        // Both sides must list each other before the joined world is checked.
        Until(client, host, "others: P" + HostId);
        Until(host, client, "others: P" + ClientId);
        // The client received the world's blocks: two foundations under the pivot.
        Assert.Contains("Foundation(Clone) Foundation(Clone)", client.Do("find " + Locked));
        string shown = client.Do("show"); Assert.True(shown.Contains("Hook_Plasticx1"), shown);

        // The Steam overlay's "Join Game" on the hosting friend: this process's game joins too.
        Lobby();
        // Joins this process's own game to the host through the overlay command, as a friend's
        // Join Game would.
        Do("overlay join " + HostId);
        // The host's others line is checked against the text " P" + HostId + " (". This process
        // shares HostId, so the match is this game's player listed beside the client.
        Until(host, " P" + HostId + " ("); // on the others line, beside the client
    }

    [Fact]
    public void TheJoinBoxShowsNoGamesOnceTheChosenHostHasLeft()
    {
        // This process's game keeps the join box open while the host is created and then leaves.
        Lobby();
        Do("click " + Menu + "MainButtons/JoinGameButton");
        using (Instance host = Host("Left"))
        {
            string row = "button \"P" + host.Id + "\"";
            // Uses the single-game Until overload: this process's game waits until the host's row
            // appears, then selects it.
            Do("click " + Until(host, row).Split('\n').First(l => l.Contains(row)).Trim().Split(" = ")[0]);
            host.Do("press Escape\nclick " + Pause + "Buttons/ExitGameButton");
            // Send rather than Do, because the host exits after Yes and would never print the end
            // mark.
            host.Send("click " + Pause + "YesNoPanel/YesButton\nwait 1");
            Assert.True(host.Exited(20000));
        }
        // Refreshing after the selected host has gone must leave an empty list and a disabled Join
        // button.
        Do("click " + Menu + "JoinGameBox/RefreshButton");
        string refreshed = Do("show");
        Assert.Contains("JoinGameBox/NoGamesFound = ", refreshed);
        Assert.Contains("JoinGameBox/JoinButton = button \"JoinButton\" (disabled)", refreshed);
    }

    [Fact]
    public void ADroppedItemAndAThrownBeachBallReachTheClientAndALeavingClientIsRemovedOnTheHost()
    {
        // The host needs cheats to get the beach ball through the console.
        var (host, client) = Pair("Drops", true);
        using (host)
        using (client)
        {
            // Drops the item in the selected slot 0. The hotbar then shows that slot, marked with
            // *, as empty.
            host.Do("press Q");
            Assert.Contains("hotbar: *0:- ", host.Do("show"));
            // The drop counts as received once the client has an active networked pickup under the
            // drop barrel.
            Until(client, host, s => s.Contains("PickupItem_Networked") && !s.Contains("(inactive)"), "find DropBarrel");

            // Beach ball: the host throws it; the client spawns it and its body follows the host's physics.
            const string Ball = "find " + Locked + "/BeachBall(Clone)/Body\nfind " + Locked;
            Cheat(host, "give BeachBall 1");
            // Selects the ball's slot, then holds the left mouse button for a second before
            // releasing it to throw.
            host.Do("press Alpha2\npress Alpha1\nkey down Mouse0\nwait 1\nkey up Mouse0\nframes 1");
            // Splits the two find answers at the pivot's path and subtracts the pivot's position
            // from the body's. Comparing positions relative to the pivot does not depend on where
            // each game's raft lies in the world.
            Vector3 Local(Instance game) { string[] at = game.Do(Ball).Split(Locked + "\n"); return Position(at[0], "position: ") - Position(at[1], "position: "); }
            Vector3 thrown = Local(host);
            Until(client, host, "Body", Ball);
            host.Do("wait 2");
            // The ball moved more than a unit in two seconds, so it really was thrown before the
            // client's copy is compared.
            Assert.True(Vector3.Distance(thrown, Local(host)) > 1f);
            // Local(host) is read again in every round, so the client must end up within 0.3 of
            // the host's current position after both have settled.
            Until(client, host, s => Vector3.Distance(Local(client), Local(host)) < 0.3f, "show");

            client.Do("press Escape");
            client.Do("click " + Pause + "Buttons/ExitToMenuButton");
            client.Do("click " + Pause + "YesNoPanel/YesButton");
            // The host's show answer drops its others line once no peer is left.
            Until(host, client, s => !s.Contains("others:"));
            Assert.Contains("scene: Lobby", client.Do("wait 1\nshow"));
        }
    }

    [Fact]
    public void AClientSeesTheDriftingRaftAndItSinksForBothWhenHeBoardsIt()
    {
        // A floating raft landmark, reached by the client's look and find commands.
        const string Raft = "FloatingObjectParent/Landmark_Raft";
        var (host, client) = Pair("Drifting");
        using (host)
        using (client)
        {
            // The client swims aboard: he asks the host, which sinks it and sends that on to every peer.
            client.Do("key down W");
            // Up to 240 half-second rounds. Each round aims the client's view at the raft and
            // stops once the raft is below -2.
            for (int i = 0; i < 240 && Position(client.Do("look " + Raft + "\nfind " + Raft), "position: ").y > -2f; i++)
            {
                // The host's wait is sent before the client's synchronous wait, so both games
                // advance together. Its answer is read afterwards.
                host.Send("wait 0.5");
                client.Do("wait 0.5");
                host.Read();
            }
            // Both games must show the raft below -1, so the sinking was passed on to the host as
            // well.
            Assert.True(Position(client.Do("find " + Raft), "position: ").y < -1f);
            Assert.True(Position(host.Do("find " + Raft), "position: ").y < -1f);
        }
    }

    [Fact]
    public void AHostWhoseUserFileCannotBeReadLoadsItsWorldAndAClientJoinsIt()
    {
        using Instance host = new Instance(HostId);
        // One frame lets the new instance start before its user file is overwritten.
        host.Do("frames 1");
        // As a write cut short leaves it.
        File.WriteAllBytes(Path.Combine(Data, "net-" + HostId, "Persistent", "User", "User_" + HostId, "Player", "RGD_Users.rgd"), new byte[0]);
        // Creates and leaves a world, then loads it again from the first row of the load list.
        // Loading has to cope with the user file that cannot be read.
        host.Do("click " + Menu + "MainButtons/NewGameButton\ntype " + Menu + "NewGameBox/NameInput Unread\nclick " + Menu + "NewGameBox/CreateButton\nwait 1");
        host.Do("press Escape\nclick " + Pause + "Buttons/ExitToMenuButton\nclick " + Pause + "YesNoPanel/YesButton\nwait 1");
        host.Do("click " + Menu + "MainButtons/LoadGameButton\nclick " + Menu + "LoadGameBox/Scroll/Content/LoadGame_Selection[0]\nclick " + Menu + "LoadGameBox/LoadButton\nwait 1");
        using Instance client = new Instance(ClientId, Dravelin_Network.CONNECT + host.Id);
        Until(client, host, "others: P" + host.Id);
    }

    [Fact]
    public void WhenTheHostExitsTheGameTheClientIsBackInTheLobby()
    {
        var (host, client) = Pair("Gone");
        using (host)
        using (client)
        {
            host.Do("press Escape");
            host.Do("click " + Pause + "Buttons/ExitGameButton");
            // Send without Read: the host quits after Yes and never prints the end mark.
            host.Send("click " + Pause + "YesNoPanel/YesButton");
            host.Send("wait 1");
            Assert.True(host.Exited(20000));
            // There is no other instance to keep running, so only the client waits.
            Until(client, null, "scene: Lobby");
        }
    }

    /// <summary>A line typed into the cheat console (Shift+Return) of a game started with --cheats.</summary>
    static string Cheat(Instance game, string line) => game.Do("key down LeftShift\npress Return\nkey up LeftShift\ntype Canvas/CheatInput " + line + "\npress Return");

    /// <summary>The position printed after the label in an answer.</summary>
    static Vector3 Position(string answer, string label)
    {
        // Takes the text between label + "(" and the next ")", splits it on ", " and parses three
        // floats. For example "position: (1.5, -2, 3)" gives (1.5, -2, 3). It throws if the label
        // is missing.
        float[] v = answer.Split(label + "(")[1].Split(')')[0].Split(", ").Select(float.Parse).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    [Fact]
    public void TheHostCarriesTheDeadClientToABedWhereTheClientWakesUp()
    {
        // Both games have cheats: the host to get a bed, the client to set its own health.
        var (host, client) = Pair("Carry", true, true);
        using (host)
        using (client)
        {
            Cheat(host, "give Placeable_Bed 1");
            // Selects the bed's slot, aims at the second foundation's top and clicks to place it.
            host.Do("press Alpha2\nlook " + Locked + "/Foundation(Clone)[1]/Quad_Top\nframes 1\npress Mouse0");
            // Health 0 kills the client, whose death menu then appears.
            Cheat(client, "set health 0");
            Until(client, host, "menu: DeathMenu");
            // The host joined first: its own player is the first of the two. The dead body lies on the remote player layer.
            Until(host, client, "[E] Carry", "look " + Locked + "/Player(Clone)[1]/PlayerPivot/Model/Incapacitated\nshow");
            host.Do("press E");
            // Once carrying, the prompt changes to look for a bed, and aiming at the placed bed
            // offers to place the body in it.
            Until(host, client, "[E] Find a bed");
            Until(host, client, "[E] Place in bed", "look " + Locked + "/Bed(Clone)\nshow");
            host.Do("press E");

            // After waking, the client is back in play with no menu open and health above 0.
            string woken = Until(client, host, "texts: Wake up");
            Assert.Contains("menu: None", woken);
            Assert.DoesNotContain("health 0/", woken);
            // Checks on both sides: the client's own player line and the host's others entry for
            // the client.
            foreach ((Instance game, string player) in new[] { (client, "player: "), (host, "others: P" + ClientId + " ") })
            {
                Vector3 bed = Position(game.Do("find " + Locked + "/Bed(Clone)"), "position: ");
                // Each game must show the woken player within 1.5 units of the bed.
                Assert.InRange(Vector3.Distance(bed, Position(game.Do("show"), player)), 0f, 1.5f);
            }
        }
    }

    [Fact]
    public void AJoinedClientBuildsWritesASignAndResearchesThroughTheHost()
    {
        const string Research = "Canvas/InventoryParent/Inventory_ResearchTable/";
        // Only the client has cheats, so every item it uses comes from its own console.
        var (host, client) = Pair("Through", false, true);
        using (host)
        using (client)
        {
            // Given in this order, the items land in hotbar slots 1 to 6 after whatever slot 0
            // holds. Alpha2, Alpha4 and Alpha5 and the research slots 5 and 6 below follow this
            // order.
            foreach (string item in new[] { "Hammer 1", "Plank 3", "Placeable_Sign 1", "Placeable_ResearchTable 1", "Scrap 1", "MetalIngot 1" })
                Cheat(client, "give " + item);
            // Build: the client asks, the host places the wall and tells both.
            client.Do("press Alpha2\nkey down Mouse1\nclick Canvas/BuildMenu/Panel/Blocks/Block_Wall\nkey up Mouse1");
            client.Do("look " + Locked + "/Foundation(Clone)[1]/Quad_Top\nframes 1\npress Mouse0");
            Until(host, client, "Wall(Clone)", "find " + Locked);
            // Of the three planks given, one is left in slot 2. That shows the host took the
            // wall's cost from the client's inventory.
            Until(client, host, "2:Plankx1 ");

            // Sign: the text written on the client is seen on the host.
            client.Do("press Alpha4\nlook " + Locked + "/Foundation(Clone)[2]/Quad_Top\nframes 1\npress Mouse0");
            Until(client, host, "menu: TextWriter");
            client.Do("type Canvas/TextWriterMenu/InputField Welcome aboard the raft\nclick Canvas/TextWriterMenu/DoneButton");
            // The host's copy of the sign's text component carries the text written on the client.
            // Only its first letters are matched.
            Until(host, client, "value: \"Welcome aboard t", "find " + Locked + "/Sign(Clone)/Text");

            // Research: the table opens, researches and learns on the host's answers.
            client.Do("press Alpha5\nlook " + Locked + "/Foundation(Clone)[3]/Quad_Top\nframes 1\npress Mouse0");
            Until(client, host, "ResearchTable(Clone)", "find " + Locked);
            client.Do("look " + Locked + "/ResearchTable(Clone)\nframes 1\npress E");
            Until(client, host, "menu: Inventory");
            // Shift-clicking a slot moves its item into the table, then Research is pressed. Both
            // buttons turning inactive marks that item as done before the next one.
            foreach (string slot in new[] { "5", "6" })
            {
                client.Do("key down LeftShift\nclick " + HotSlot + slot + "\nkey up LeftShift\nclick " + Research + "ResearchButton");
                Until(client, host, "ResearchButton(inactive) Researched(inactive)", "find " + Research);
            }
            // Scrap and metal ingot researched: the battery (sorted first) can be learned.
            client.Do("click " + Research + "Content/ResearchMenuItem(Clone)[0]/LearnButton");
            Until(client, host, "Research Battery");
            // The learned recipe must show on both games.
            Until(host, client, "Research Battery");
        }
    }

    [Fact]
    public void AClientTakesAThrowableAnchorThatTheHostsClicksLeaveInItsHandAndThrowsItToTheBottom()
    {
        // The placed stand; its pickupModel child is the anchor resting on it.
        const string Stand = Locked + "/Anchor_Throwable_Stand(Clone)";
        var (host, client) = Pair("Thrown", true, true);
        using (host)
        using (client)
        {
            Cheat(client, "give Placeable_Anchor_Throwable 1");
            client.Do("press Alpha2\nlook " + Locked + "/Foundation(Clone)[1]/Quad_Top\nframes 1\npress Mouse0");
            Until(client, host, "Anchor_Throwable_Stand(Clone)", "find " + Locked);
            // Selects the stand's slot, places it, aims at it and presses E to take the anchor,
            // which hides the stand's model on the host.
            client.Do("press Alpha3\nlook " + Stand + "\nframes 1\npress E");
            Until(host, client, "pickupModel(inactive)", "find " + Stand);
            // The host's own right click puts back no anchor the client holds.
            host.Do("press Mouse1\nwait 0.5");
            Assert.Contains("pickupModel(inactive)", host.Do("find " + Stand));

            // Thrown, then anchored on the host's word: the client shows it once, as the stand's model where it lies.
            client.Do("mouse 0 40\nmouse -90 0\nkey down Mouse0\nwait 1\nkey up Mouse0");
            // The match "pickupModel\n" with no "(inactive)" after it means the stand's model is
            // shown again, at the anchor's resting place.
            Until(client, host, "pickupModel\n", "find pickupModel");
            // No separate anchor object is left in the client's scene.
            Assert.Equal("not found", client.Do("find Anchor").Trim());
        }
    }

    [Fact]
    public void StoragesTheHostFilledOpenWithTheirItemsForAClientThatJoinsLater()
    {
        using Instance host = Host("Stored", true, null, "--cheats");
        Cheat(host, "give Placeable_Storage_Small 1");
        Cheat(host, "give Plank 2");
        host.Do("press Alpha2\nlook " + Locked + "/Foundation(Clone)[1]/Quad_Top\nframes 1\npress Mouse0");
        // Opens the storage, shift-clicks the two planks in hotbar slot 2 into it, and closes the
        // inventory with Tab.
        host.Do("look " + Locked + "/Storage_Small(Clone)\nframes 1\npress E\nkey down LeftShift\nclick " + HotSlot + "2\nkey up LeftShift\npress Tab");
        host.Do("look " + Locked + "/Foundation(Clone)[3]"); // looks away: only the client's own aim may find the storage
        using Instance client = new Instance(ClientId, Dravelin_Network.CONNECT + host.Id);
        // The host plays on at its own pace while the client loads, as a running game does.
        for (int i = 0; i < 120 && !client.Do("frames 1\nshow").Contains("others: P" + host.Id); i++) host.Do("frames 8");
        // The client must aim at the storage itself before the open prompt appears.
        Until(client, host, "[E] Open", "look " + Locked + "/Storage_Small(Clone)\nframes 1\nshow");
        client.Do("press E");
        Until(client, host, "menu: Inventory");
        // Shift-clicking the storage's first slot moves its planks into the client's hotbar slot
        // 1.
        client.Do("key down LeftShift\nclick Canvas/InventoryParent/Inventory_Storage_Small(Clone)/Slots/Slot: 0\nkey up LeftShift");
        Assert.Contains("1:Plankx2 ", client.Do("show"));
    }

    /// <summary>
    /// The save file's path for a world name, under the game's world folder.
    /// </summary>
    static string WorldFile(string name) => SaveAndLoad.WorldPath + name + ".rgd";

    [Fact]
    public void LoadWorldListsNewestFirstAndBringsBackBlocksStorageWorldStateAndTheUser()
    {
        Network_Player player = NewWorld();
        string first = SaveAndLoad.CurrentGameFileName;
        // A second foundation and a small storage beside the starting raft, so that the reload has
        // non-default blocks to bring back.
        player.BlockCreator.CreateBlock(ItemManager.GetItemByName("Block_Foundation"), new Vector3(0f, 0f, 7.5f), Vector3.zero, DPS.None, false, 0);
        Block storage = player.BlockCreator.CreateBlock(ItemManager.GetItemByName("Placeable_Storage_Small"), new Vector3(0f, 0.5f, 0f), Vector3.zero, DPS.None, false, 0);
        storage.GetComponent<Storage_Small>().GetInventoryReference().AddItem("Rope", 4);
        player.Inventory.AddItem("Stone", 3);
        WorldManager.DayCounter = 4;
        Guid guid = SaveAndLoad.WorldGuid;
        // The block counts by kind are recorded before a second world is created, so they can be
        // compared after the reload.
        Dictionary<string, int> kinds = BlockKinds();
        NewWorld();
        string second = SaveAndLoad.CurrentGameFileName;
        Lobby();

        Do("click " + Menu + "MainButtons/LoadGameButton");
        string shown = Do("show");
        // Each load row's label begins with the world's file name followed by " | ". The second
        // world's label must come first.
        int newest = shown.IndexOf("\"" + second + " | "), older = shown.IndexOf("\"" + first + " | ");
        Assert.True(newest >= 0 && newest < older, shown);
        // With the newest first, row 1 is the first world.
        Do("click " + Menu + "LoadGameBox/Scroll/Content/LoadGame_Selection[1]");
        Do("click " + Menu + "LoadGameBox/LoadButton");
        Do("wait 1");

        Assert.Equal("Game", Scene);
        Assert.Equal(first, SaveAndLoad.CurrentGameFileName);
        Assert.Equal(guid, SaveAndLoad.WorldGuid);
        Assert.Equal(4, WorldManager.DayCounter);
        // Comparing the whole dictionary catches any block kind that was lost or added, and any
        // count that changed.
        Assert.Equal(kinds, BlockKinds());
        Storage_Small restored = Object.FindObjectsOfType<Storage_Small>().Single();
        Assert.Equal(4, restored.GetInventoryReference().GetItemCount("Rope"));
        Assert.Equal(3, ComponentManager<Network_Player>.Value.Inventory.GetItemCount("Stone"));
        // Only the one saved raft landmark may exist after loading, with no second one spawned.
        Assert.Single(Object.FindObjectsOfType<RaftLandmark>()); // the saved one, not one more
    }

    [Fact]
    public void DeleteWorldAsksFirstThenRemovesTheFileAndTheRow()
    {
        NewWorld();
        string name = SaveAndLoad.CurrentGameFileName;
        Lobby();
        Do("click " + Menu + "MainButtons/LoadGameButton");
        // Row 0 is the newest world, the one just created.
        string row = Menu + "LoadGameBox/Scroll/Content/LoadGame_Selection[0]";
        Assert.Contains("\"" + name + " | ", Do("find " + row));
        Do("click " + row);

        // Delete first opens a confirmation box. Cancel must leave the file in place.
        Do("click " + Menu + "LoadGameBox/DeleteButton");
        Assert.Contains("DeleteGameBox", Do("show"));
        Do("click " + Menu + "DeleteGameBox/CancelButton");
        Assert.True(File.Exists(WorldFile(name)));

        Do("click " + Menu + "LoadGameBox/DeleteButton");
        Do("click " + Menu + "DeleteGameBox/DeleteButton");
        Assert.False(File.Exists(WorldFile(name)));
        string shown = Do("show");
        Assert.DoesNotContain("\"" + name + " | ", shown);
        // With the row gone and nothing selected, the Load button is disabled.
        Assert.Contains("LoadGameBox/LoadButton = button \"LoadButton\" (disabled)", shown);
    }

    [Fact]
    public void PauseMenuOpensClosesSavesAndOpensOptions()
    {
        NewWorld();
        string world = WorldFile(SaveAndLoad.CurrentGameFileName);
        // The world file is deleted first, so its reappearance shows that the Save button wrote
        // it.
        File.Delete(world);
        Do("press Escape");
        Assert.Equal(MenuType.PauseMenu, CanvasHelper.ActiveMenu);

        Do("click " + Pause + "Buttons/OptionsButton");
        Assert.True(ComponentManager<Settings>.Value.IsOpen);
        // A second click on Options closes them again.
        Do("click " + Pause + "Buttons/OptionsButton");
        Assert.False(ComponentManager<Settings>.Value.IsOpen);
        // One Escape closes the options only.
        Do("click " + Pause + "Buttons/OptionsButton");
        Do("press Escape");
        Assert.False(ComponentManager<Settings>.Value.IsOpen);
        Assert.Equal(MenuType.PauseMenu, CanvasHelper.ActiveMenu);

        // One second is taken off the start time so that a file time stored with coarser precision
        // still counts as written after it.
        DateTime before = DateTime.Now.AddSeconds(-1);
        Do("click " + Pause + "Buttons/SaveButton");
        Assert.True(File.Exists(world));
        Assert.True(File.GetLastWriteTime(SaveAndLoad.RGDUserPath) >= before);
        // The Save button is disabled after saving and its label changes to the saved term.
        Assert.Contains("button \"" + Helper.GetTerm("Menu/WorldSaved") + "\" (disabled)", Do("find " + Pause + "Buttons/SaveButton"));

        Do("press Escape");
        Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);
    }

    [Fact]
    public void CharacterBoxOpensAndClosesInTheLobby()
    {
        Lobby();
        Do("click " + Menu + "MainButtons/CharacterButton");
        Assert.Contains("boxes: CharacterBox", Do("show"));
        Do("click " + Menu + "CharacterBox/CloseButton");
        // Line endings are normalised and a newline appended, so an empty boxes line matches even
        // when it is the last line.
        Assert.Contains("boxes: \n", Do("show").Replace("\r", "") + "\n");
        Assert.NotNull(ComponentManager<Settings>.Value.Current.character);
    }

    /// <summary>This game asks the host to join (as the join box does) and plays beside it until the host answers.</summary>
    static InitiateResult JoinAnswer(Instance host)
    {
        // Answers for this host only; the event handler filters out every other sender.
        var answers = new List<InitiateResult>();
        // The event tells of every answer, a late one from an earlier host too; the game itself heeds only the awaited host's.
        Dravelin_Network.JoinResult record = (id, result) => { if (id.m_SteamID.ToString() == host.Id) answers.Add(result); };
        Dravelin_Network.OnJoinResult += record;
        // Starts the same join request the join box sends, to the host's Steam id.
        ComponentManager<Dravelin_Network>.Value.TryToJoinGame(new CSteamID(ulong.Parse(host.Id)));
        // Up to 120 quarter-second rounds in which both games run, stopping at the first answer.
        for (int i = 0; i < 120 && answers.Count == 0; i++)
        {
            host.Send("wait 0.25");
            Do("wait 0.25");
            host.Read();
        }
        // The handler is removed before the assert, so a failed check leaves no handler subscribed
        // for later tests.
        Dravelin_Network.OnJoinResult -= record;
        Assert.NotEmpty(answers);
        return answers[0];
    }

    [Fact]
    public void JoinIsRefusedWithoutFriendsAllowedOrOnAnotherBuild()
    {
        Lobby();
        // The closed host uses ClientId and the second host uses ThirdId. Each host has its own
        // id, so JoinAnswer's filter tells their answers apart.
        using (Instance closed = Host("Closed", false, ClientId))
            Assert.Equal(InitiateResult.Fail_AllowFriends, JoinAnswer(closed));

        // This game's build id is raised by one, so every host it asks runs a different build. The
        // finally block puts the id back for the other tests.
        Settings.AppBuildID = SteamApps.GetAppBuildId() + 1;
        try
        {
            using Instance other = Host("Other", true, ThirdId);
            Assert.Equal(InitiateResult.Fail_MissmatchAppBuildID, JoinAnswer(other));
        }
        finally { Settings.AppBuildID = SteamApps.GetAppBuildId(); }
    }

    [Fact]
    public void BuildingCountsStatsAndUnlocksAchievementsStoredThroughSteam()
    {
        Network_Player player = NewWorld();
        // The stat's value before building, since it may already be above 0.
        int count = AchievementHandler.Stat_build_foundationCount;
        player.BlockCreator.CreateBlock(ItemManager.GetItemByName("Block_Foundation"), new Vector3(0f, 0f, 7.5f), Vector3.zero, DPS.None, false, 0);
        player.BlockCreator.CreateBlock(ItemManager.GetItemByName("Placeable_CookingStand"), new Vector3(0f, 0.5f, 0f), Vector3.zero, DPS.None, false, 0);
        // Two frames let the block handlers update the stat and the achievement.
        Do("frames 2");
        Assert.Equal(count + 1, AchievementHandler.Stat_build_foundationCount);

        // Asks Steam for the stored values, to check that the change reached the stored stat and
        // not just the in-game counter.
        SteamUserStats.RequestCurrentStats();
        Assert.True(SteamUserStats.GetStat("stat_build_foundationCount", out int stored));
        Assert.Equal(count + 1, stored);
        Assert.True(SteamUserStats.GetAchievement("ach_build_cookingstandOne", out bool unlocked) && unlocked);
    }

    [Fact]
    public void NotificationsAreQueuedAndShownOneAtATime()
    {
        Network_Player player = NewWorld();
        NotificationManager notifications = ComponentManager<NotificationManager>.Value;
        // An unknown notification name gives null.
        Assert.Null(notifications.ShowNotification("Unknown"));
        List<Item_Base> items = new[] { "Plank", "Rope" }.Select(ItemManager.GetItemByName).ToList();
        foreach (Item_Base item in items)
        {
            // As Inventory_ResearchTable.LearnItem does on learning a recipe.
            Notification_Research note = (Notification_Research)notifications.ShowNotification("Research");
            // Each Research notification gets one learned item queued.
            note.researchInfoQue.Enqueue(new ResearchInfo(item.settings_Inventory.DisplayName, player.steamID, item.settings_Inventory.Sprite));
        }

        // One frame lets the first queued item appear. The second must not appear yet.
        string shown = Do("frames 1") + Do("show");
        Assert.Contains("notifications: Research", shown);
        Assert.Contains(items[0].settings_Inventory.DisplayName, shown);
        Assert.DoesNotContain(items[1].settings_Inventory.DisplayName, shown);
        // After 3.5 seconds the second item is shown, and after another 3.5 no notification is
        // shown at all.
        Do("wait 3.5");
        Assert.Contains(items[1].settings_Inventory.DisplayName, Do("show"));
        Do("wait 3.5");
        Assert.DoesNotContain("notifications:", Do("show"));
    }

    [Fact]
    public void CheatsWorkOnlyWithUseCheats()
    {
        Network_Player player = NewWorld();
        // Without cheats, F1 gives no scrap and Shift+Return opens no console menu.
        Do("press F1");
        Assert.Equal(0, player.Inventory.GetItemCount("Scrap"));
        Do("key down LeftShift");
        Do("press Return");
        Do("key up LeftShift");
        Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);

        // A new world with cheats on, where the same keys and console commands take effect.
        player = CheatWorld();
        Play.Cheat("give Plank 5");
        Assert.Equal(5, player.Inventory.GetItemCount("Plank"));
        Play.Cheat("set hunger 0.5");
        // Hunger is compared to two decimal places.
        Assert.Equal(0.5f, player.Stats.stat_hunger.NormalValue, 2);
        Play.Cheat("spawn landmark");
        Assert.Contains(WorldManager.AllLandmarks, l => l.gameObject.activeInHierarchy);
        // The achievement is unlocked first, so that the reset visibly clears it.
        SteamUserStats.SetAchievement("ach_survivor_day");
        Play.Cheat("reset achievements");
        Assert.True(SteamUserStats.GetAchievement("ach_survivor_day", out bool unlocked) && !unlocked);
        Do("press F1");
        Assert.True(player.Inventory.GetItemCount("Scrap") > 0);
    }

    [Fact]
    public void NetworkOverlayOpensWithCtrlIOnlyWithCheats()
    {
        NewWorld();
        Do("key down LeftControl");
        Do("press I");
        Do("key up LeftControl");
        // Without cheats the overlay's canvas stays inactive after Ctrl+I.
        Assert.Contains("(inactive)", Do("find Dravelin_Network/NetworkUI/Canvas"));

        CheatWorld();
        Do("key down LeftControl");
        Do("press I");
        Do("key up LeftControl");
        string overlay = Do("find Dravelin_Network/NetworkUI/Canvas/UpdateManager");
        Assert.DoesNotContain("(inactive)", overlay);
        // The open overlay lists key bindings and the local user's name.
        Assert.Contains("Key/B=", overlay);
        Assert.Contains("LocalUser = Tester", Do("find Dravelin_Network/NetworkUI/Canvas/Info"));
        Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu); // no inventory with it
        Do("key down LeftControl");
        Do("press I");
        Do("key up LeftControl");
        Assert.Contains("(inactive)", Do("find Dravelin_Network/NetworkUI/Canvas"));
    }

    [Fact]
    public void SmallScriptsRunAsWrittenWhereAnObjectHoldsThem()
    {
        Lobby();
        Testing3 mover = new GameObject("Mover").AddComponent<Testing3>();
        mover.followTransform = new GameObject("Follower").transform;
        Do("wait 1");
        // After one second the mover is at z 3, to one decimal place, and the follower lies
        // between 0.5 and the mover.
        Assert.Equal(3f, mover.transform.position.z, 1);
        Assert.InRange(mover.followTransform.position.z, 0.5f, mover.transform.position.z);

        // No purchase list ships: the counter's Start fails to open it (logged) and counts nothing.
        ItchCounter counter = new GameObject("Counter").AddComponent<ItchCounter>();
        Do("frames 1");
        Assert.False(File.Exists("purchasesNew.txt"));
        Assert.Empty(counter.amounts);

        // The engine's quality settings are saved first and restored afterwards, so the test
        // leaves them as it found them.
        ShadowQuality shadows = QualitySettings.shadows;
        float distance = QualitySettings.shadowDistance;
        int cascades = QualitySettings.shadowCascades, textures = QualitySettings.masterTextureLimit;
        GraphicsSettingsAsset asset = ScriptableObject.CreateInstance<GraphicsSettingsAsset>();
        asset.shadowQuality = ShadowQuality.HardOnly;
        asset.shadowDistance = 42f;
        asset.textureQuality = TextureQuality.HalfRes;
        asset.ApplyGraphicsSettingsToEngine();
        GraphicsSettingsAsset copy = ScriptableObject.CreateInstance<GraphicsSettingsAsset>();
        // Reading the engine back into a new asset must return the values the first asset applied.
        copy.CopyToCurrentQuality();
        Assert.Equal(TextureQuality.HalfRes, copy.textureQuality);
        Assert.Equal(ShadowQuality.HardOnly, copy.shadowQuality);
        Assert.Equal(42f, copy.shadowDistance);
        QualitySettings.shadows = shadows;
        QualitySettings.shadowDistance = distance;
        QualitySettings.shadowCascades = cascades;
        QualitySettings.masterTextureLimit = textures;
        // Removes the objects this test made, so later tests in the same game do not meet them.
        foreach (Component c in new Component[] { mover, mover.followTransform, counter }) Object.Destroy(c.gameObject);
    }

    /// <summary>
    /// Counts placed blocks by item name. Null entries are skipped; Unity reports destroyed objects
    /// as equal to null.
    /// </summary>
    static Dictionary<string, int> BlockKinds() => BlockCreator.GetPlacedBlocks().Where(b => b != null)
        .GroupBy(b => b.buildableItem.UniqueName).ToDictionary(g => g.Key, g => g.Count());
}
