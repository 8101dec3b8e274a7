-- Lua entry of the client: Main and the functions LuaManager looks up. No game UI ships with
-- these scripts, so each one leaves a line in the log; per-frame ones log their first call and
-- count their calls in ticks. Main closes the update screen, ProcessCmd reads the message and
-- SendLogout sends the logout.

ticks = {}

local function tick(name)
	ticks[name] = (ticks[name] or 0) + 1
	if ticks[name] == 1 then
		print("LuaMain " .. name .. " (first call)")
	end
end

-- The C# Main class (MainWrap): the function Main below takes over its global name.
local CSMain = Main

function Main()
	print("LuaMain Main")
	CSMain.DestroyPreloadGameObject()
end

function OnLoginGateway()
	print("LuaMain OnLoginGateway")
end

-- The logout message: int32 command 2, then the text led by its int32 length.
function SendLogout()
	print("LuaMain SendLogout")
	NetHelper.Send(string.pack("<i4s4", 2, "logout"))
end

function OnLevelWasLoaded(level)
	print("LuaMain OnLevelWasLoaded", level)
end

function OnUpdate()
	tick("OnUpdate")
end

function OnLateUpdate()
	tick("OnLateUpdate")
end

function OnFixedUpdate()
	tick("OnFixedUpdate")
end

function OnApplicationQuit()
	print("LuaMain OnApplicationQuit")
end

function OnSceneLoaded()
	print("LuaMain OnSceneLoaded")
end

function OnSceneDestroy()
	print("LuaMain OnSceneDestroy")
end

-- A message from the server: int32 command, then its text. The last one stays in lastCmd.
function ProcessCmd(reader)
	lastCmd = reader
	local cmd = reader:ReadInt32()
	print("LuaMain ProcessCmd", cmd, reader:ReadString())
end

function UpdateNetState(state)
	print("LuaMain UpdateNetState", state)
end

-- No Lua UI, so a touch is never over UI.
function CheckRaycastUI(pos)
	print("LuaMain CheckRaycastUI", pos)
	return false
end
