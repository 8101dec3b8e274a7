-- Lua entry of the client: Main and the functions LuaManager looks up. No game UI ships with
-- these scripts, so each one only leaves a line in the log; per-frame ones log their first call
-- and count their calls in ticks.

ticks = {}

local function tick(name)
	ticks[name] = (ticks[name] or 0) + 1
	if ticks[name] == 1 then
		print("LuaMain " .. name .. " (first call)")
	end
end

function Main()
	print("LuaMain Main")
end

function OnLoginGateway()
	print("LuaMain OnLoginGateway")
end

function SendLogout()
	print("LuaMain SendLogout")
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

-- The last message from the server stays in lastCmd; nothing reads it yet.
function ProcessCmd(reader)
	lastCmd = reader
	print("LuaMain ProcessCmd", reader)
end

function UpdateNetState(state)
	print("LuaMain UpdateNetState", state)
end

-- No Lua UI, so a touch is never over UI.
function CheckRaycastUI(pos)
	print("LuaMain CheckRaycastUI", pos)
	return false
end
