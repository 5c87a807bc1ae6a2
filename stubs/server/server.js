// Stand-in for the headset game's server (socket.io, namespaces / and /game) and the account service
// (plain HTTP, same process): the real ones are not available. Start: node stubs/server/server.js [port]
// (default 3000, 127.0.0.1 only). Every message a phone sends is printed as `<- <event> <json>`; sent ones
// as `-> <event> <json>` (one phone) or `-> <code> <event> <json>` (every phone of room <code>).
// Console (stdin, one line each; the headset's part):
//   open <game> <server> [code]     open a room (game FarmDefense|FarmEp2|FarmEp3|MSDefense|DPDefense),
//                                   prints `room <code> opened`; code = six digits, random if not given
//   emit <code> <event> <json>      send any event with a JSON payload to every phone in the room;
//                                   switch_game {game_index} also sets the game a story room plays
//   broadcast <code> <method|0> <scene|0>  ReceiveBroadcast / receive_broadcast {method, scene};
//                                   scene *SelChar* -> CharSelect, *Score* -> Score, *Game* -> Playing
//   score <code> <name|idx> <n>     store the phone's score, send it GetScore / update_score_result {score}
//                                   (broadcast and score in a story room: CamelCase in its FarmDefense game, else snake_case)
//   win <code> <0|1>                the `win` field of get_ranking_result
//   kick <code> <name>              PlayerKicked / player_kicked {}, seat removed, name refused later
//   close <code>                    RoomDestroyed / room_destroyed {}, room removed
//   data <game> <k1,k2,..>          keys answered to NeedGameData as GetGameData {GameData: "k1,k2,.."}
//   rooms                           list rooms, phones, picks, ready flags, phase
// Protocol of a room: CamelCase events for FarmDefense and story rooms (server 9), snake_case for
// FarmEp2/FarmEp3 and the Connect screen (MSDefense/DPDefense). Phone messages are answered in the
// protocol they came in; console lines use the room's protocol. Answers (flat JSON unless shown):
//   request_connection {server, ID?} -> request_connection_result {result 0 known server|1|2 ID connected, server};
//     no ID: also NickCheckResult and nick_check_result {res: "0"}
//   ConnectRoom {roomNum, name} -> ConnectRoomResult {result 0|1 no room|2 full|3 kicked, roomNum, id, idx}
//   connect_room {room_number, name} -> connect_room_result {result, room_number, idx, id, game}
//   PlayerReconnect {roomNum, id} -> PlayerReconnected {name, id, chr, roomNum, vrReady, scene 0..3},
//     then OtherSelectedChr [{name, chr}, ..] (the others)
//   CharacterSelect {chr, current_index} -> CharacterSelectResult {result 0, chr, name} to the room, {result 1} if taken;
//   character_select -> character_select_result {result 0, chr, idx}; (-1,-1) also sends the others' picks
//   CharacterSelectConfirm / character_select_confirm {ready} -> ..Result {result 0, 1 not in a room}; all ready ->
//     ClientPlayReady / client_play_ready {} to the room
//   get_ranking {room_number} -> get_ranking_result {result 0, my {rank, score}, top [{chr, name, score, rank}],
//     win?, total? (server 9, after its last game: same shape over all games, win 1|-1)}
//   NeedGameData {GameName} -> GetGameData {GameData}; RequestBroadcast / request_broadcast {method, scene} ->
//     ReceiveBroadcast / receive_broadcast to the room; "disconnect" (or a dropped socket) leaves the room.
const http = require('http');
const readline = require('readline');
const { Server } = require('socket.io');

const port = parseInt(process.argv[2] || '3000', 10);
const GAMES = [[0, 6, 9], [4, 7], [5, 8]];       // GameName's server numbers of each game (FarmDefense, Ep2, Ep3)
const SERVERS = GAMES.flat();
const SNAKE_GAMES = ['FarmEp2', 'FarmEp3', 'MSDefense', 'DPDefense'];
const PHASE = { Init: 0, CharSelect: 1, Playing: 2, Score: 3 };
const PHASE_NAMES = ['Init', 'CharSelect', 'Playing', 'Score'];
const MAX_PHONES = 4;

const log = (s) => process.stdout.write(s + '\n');
const accounts = new Map();   // id -> {pw, nick}
const resetCodes = new Map(); // id -> code
const rooms = new Map();      // code -> room
const gameData = new Map();   // game -> "k1,k2"
let guestNo = 1000;

// ---------- account service ----------
function parseBody(req, body) {
	const type = req.headers['content-type'] || '';
	const out = {};
	const q = new URL(req.url, 'http://x').searchParams;
	for (const [k, v] of q) out[k] = v;
	if (type.includes('multipart/form-data')) {
		const re = /name="([^"]*)"\r\n(?:[^\r\n]+\r\n)*\r\n([\s\S]*?)\r\n--/g;
		let m;
		while ((m = re.exec(body))) out[m[1]] = m[2];
	} else if (type.includes('json')) {
		try { Object.assign(out, JSON.parse(body)); } catch (e) { }
	} else if (body) {
		for (const [k, v] of new URLSearchParams(body)) out[k] = v;
	}
	return out;
}

function idConnected(id, except) {
	for (const ns of [io.of('/'), io.of('/game')])
		for (const s of ns.sockets.values()) if (s !== except && s.data.ID === id) return true;
	return false;
}

function account(path, f) {
	const id = (f.id || '').trim(), pw = f.pw || '';
	switch (path) {
		case '/register':
			if (!id || !pw) return { code: -2 };
			if (accounts.has(id)) return { code: 1 };
			accounts.set(id, { pw, nick: (f.nick || '').trim() });
			return { code: 0 };
		case '/login': {
			if (!id || !pw) return { code: -2, nick: '', type: 0 };
			const a = accounts.get(id);
			if (!a || a.pw !== pw) return { code: 1, nick: '', type: 0 };
			if (idConnected(id)) return { code: 6, nick: '', type: 0 };
			return { code: 0, nick: a.nick || id.split('@')[0], type: a.nick ? 1 : 0 };   // no nickname yet: a name to start from
		}
		case '/get_nickname':
			return { code: 0, nick: 'Guest#' + (++guestNo) };
		case '/lost': {
			if (!accounts.has(id)) return { code: 2 };
			const code = String(Math.floor(1000 + Math.random() * 9000));
			resetCodes.set(id, code);
			log(`mail to ${id}: reset code ${code}`);
			return { code: 0 };
		}
		case '/lostverify':
			return { code: resetCodes.has(id) && resetCodes.get(id) === String(f.code || '') ? 0 : 1 };
		case '/changepw': {
			const a = accounts.get(id);
			if (!a) return { code: 1 };
			if (!pw) return { code: -2 };
			a.pw = pw;
			resetCodes.delete(id);
			return { code: 0 };
		}
	}
	return null;
}

const httpServer = http.createServer((req, res) => {
	let body = '';
	req.on('data', (c) => { body += c; });
	req.on('end', () => {
		const path = new URL(req.url, 'http://x').pathname;
		const f = parseBody(req, body);
		const out = account(path, f);
		log(`http ${req.method} ${path} ${JSON.stringify(f)} -> ${out ? JSON.stringify(out) : 404}`);
		res.writeHead(out ? 200 : 404, { 'Content-Type': 'application/json' });
		res.end(JSON.stringify(out || { code: -1 }));
	});
});

// ---------- game server ----------
const io = new Server(httpServer, { cors: { origin: '*' } });

function send(sock, ev, data) {
	log(`-> ${ev} ${JSON.stringify(data)}`);
	sock.emit(ev, data);
}
function toRoom(room, ev, data, except) {
	log(`-> ${room.code} ${ev} ${JSON.stringify(data)}`);
	for (const p of room.phones) if (p.sock !== except) p.sock.emit(ev, data);
}
const ev = (camel, c, s) => (camel ? c : s);
// A story room's game events (broadcast, score) follow the game it plays: CamelCase only in its FarmDefense game.
const played = (room) => (room.server === 9 ? room.story === 0 : room.camel);
const num = (v, d) => { const n = parseInt(v, 10); return isNaN(n) ? d : n; };
const truthy = (v) => v === true || v === 1 || /^(1|true)$/i.test(String(v));

function newCode() {
	let c;
	do c = String(100000 + Math.floor(Math.random() * 900000)); while (rooms.has(c));
	return c;
}
function findPhone(room, who) {
	return room.phones.find((p) => p.name === who) || room.phones.find((p) => String(p.idx) === String(who));
}
function freeIdx(room) {
	for (let i = 0; ; i++) if (!room.phones.some((p) => p.idx === i)) return i;
}
function selectResult(camel, p) {
	return camel ? { result: 0, chr: p.chr, name: p.name } : { result: 0, chr: p.chr, idx: p.idx };
}
function rankingOf(list, me, key) {
	const sorted = list.slice().sort((a, b) => b[key] - a[key]);
	const rank = (p) => 1 + list.filter((o) => o[key] > p[key]).length;
	return {
		my: { rank: me ? rank(me) : 0, score: me ? me[key] : 0 },
		top: sorted.slice(0, 3).map((p) => ({ chr: p.chr, name: p.name, score: p[key], rank: rank(p) })),
	};
}
function setPhase(room, scene) {
	if (scene.includes('Score')) room.phase = PHASE.Score;
	else if (scene.includes('Game')) room.phase = PHASE.Playing;
	else if (scene.includes('SelChar')) {
		room.phase = PHASE.CharSelect;
		for (const p of room.phones) { p.ready = false; p.score = 0; }
	}
}

// Removes the phone's seat (kept in room.gone for PlayerReconnect unless dropped for good) and frees its pick.
function leave(sock, forget) {
	const room = rooms.get(sock.data.room);
	sock.data.room = null;
	if (!room) return;
	const p = room.phones.find((x) => x.sock === sock);
	if (!p) return;
	room.phones = room.phones.filter((x) => x !== p);
	if (!forget && p.id) room.gone.set(p.id, p);
	log(`${p.name} left room ${room.code}`);
	if (p.chr >= 0) {
		const old = p.chr;
		p.chr = -1;
		toRoom(room, ev(room.camel, 'CharacterSelectResult', 'character_select_result'), selectResult(room.camel, p));
		p.chr = forget ? -1 : old;
	}
	checkAllReady(room, room.camel);
}

function join(sock, room, name) {
	if (sock.data.room) leave(sock, true);
	const p = { sock, name, id: 'u' + Math.random().toString(36).slice(2, 10), idx: freeIdx(room),
		chr: -1, ready: false, score: 0, total: 0 };
	room.phones.push(p);
	sock.data.room = room.code;
	return p;
}

function checkAllReady(room, camel) {
	if (room.phones.length && room.phase <= PHASE.CharSelect && room.phones.every((p) => p.ready)) {
		room.phase = PHASE.Playing;
		for (const p of room.phones) p.ready = false;
		toRoom(room, ev(camel, 'ClientPlayReady', 'client_play_ready'), {});
	}
}

function onConnection(sock) {
	log(`connected ${sock.nsp.name} ${sock.id}`);
	const me = () => { const r = rooms.get(sock.data.room); return r && r.phones.find((p) => p.sock === sock); };
	const on = (name, fn) => sock.on(name, (...args) => {
		let d = args[0];
		if (typeof d === 'string') { try { d = JSON.parse(d); } catch (e) { } }
		if (d === undefined || d === null || typeof d !== 'object') d = { value: d };
		fn(d);
	});

	on('request_connection', (d) => {
		const server = num(d.server, -1);
		const ID = d.ID ? String(d.ID) : '';
		let result = SERVERS.includes(server) ? 0 : 1;
		if (ID && idConnected(ID, sock)) result = 2;
		if (result === 0) { sock.data.server = server; if (ID) sock.data.ID = ID; }
		send(sock, 'request_connection_result', { result, server });
		if (!ID) {
			send(sock, 'NickCheckResult', { res: '0' });
			send(sock, 'nick_check_result', { res: '0' });
		}
	});

	const connectRoom = (camel, code, name) => {
		const room = rooms.get(String(code));
		let result = 0;
		if (!room) result = 1;
		else if (room.kicked.has(name)) result = 3;
		else if (room.phones.length >= MAX_PHONES && !room.phones.some((p) => p.sock === sock)) result = 2;
		const p = result === 0 ? join(sock, room, name) : { id: '', idx: -1 };
		if (camel) send(sock, 'ConnectRoomResult', { result, roomNum: num(code, 0), id: p.id, idx: p.idx });
		else send(sock, 'connect_room_result', { result, room_number: num(code, 0), idx: p.idx, id: p.id, game: room ? room.game : '' });
	};
	on('ConnectRoom', (d) => connectRoom(true, d.roomNum, String(d.name || '')));
	on('connect_room', (d) => connectRoom(false, d.room_number, String(d.name || '')));

	on('PlayerReconnect', (d) => {
		const room = rooms.get(String(d.roomNum));
		const old = room && (room.gone.get(String(d.id)) || room.phones.find((p) => p.id === String(d.id)));
		if (!old || (room.phones.length >= MAX_PHONES && !room.phones.includes(old)))
			return log(`(no seat ${d.id} in room ${d.roomNum})`);
		room.gone.delete(old.id);
		if (room.phones.includes(old)) room.phones = room.phones.filter((x) => x !== old);
		const p = join(sock, room, old.name);
		Object.assign(p, { id: old.id, score: old.score, total: old.total });
		if (!room.phones.some((o) => o !== p && o.chr === old.chr)) p.chr = old.chr;
		send(sock, 'PlayerReconnected', { name: p.name, id: p.id, chr: p.chr, roomNum: num(room.code, 0),
			vrReady: room.phase === PHASE.Playing, scene: room.phase });
		send(sock, 'OtherSelectedChr', room.phones.filter((o) => o !== p).map((o) => ({ name: o.name, chr: o.chr })));
	});

	const select = (camel, d) => {
		const room = rooms.get(sock.data.room), p = me();
		if (!p) return log('(not in a room)');
		const chr = num(d.chr, -1);
		if (chr >= 0 && room.phones.some((o) => o !== p && o.chr === chr))
			return send(sock, ev(camel, 'CharacterSelectResult', 'character_select_result'), { result: 1, chr, name: p.name, idx: p.idx });
		p.chr = chr;
		toRoom(room, ev(camel, 'CharacterSelectResult', 'character_select_result'), selectResult(camel, p));
		if (chr === -1 && num(d.current_index, -1) === -1)
			for (const o of room.phones) if (o !== p && o.chr >= 0)
				send(sock, ev(camel, 'CharacterSelectResult', 'character_select_result'), selectResult(camel, o));
	};
	on('CharacterSelect', (d) => select(true, d));
	on('character_select', (d) => select(false, d));

	const confirm = (camel, d) => {
		const room = rooms.get(sock.data.room), p = me();
		const answer = ev(camel, 'CharacterSelectConfirmResult', 'character_select_confirm_result');
		if (!p) { log('(not in a room)'); return send(sock, answer, { result: 1 }); }
		p.ready = truthy(d.ready);
		send(sock, answer, { result: 0 });
		checkAllReady(room, camel);
	};
	on('CharacterSelectConfirm', (d) => confirm(true, d));
	on('character_select_confirm', (d) => confirm(false, d));

	on('get_ranking', (d) => {
		const room = rooms.get(String(d.room_number)) || rooms.get(sock.data.room);
		if (!room) return send(sock, 'get_ranking_result', { result: 1 });
		const p = room.phones.find((o) => o.sock === sock);
		const out = Object.assign({ result: 0 }, rankingOf(room.phones, p, 'score'));
		if (room.win !== null) out.win = room.win;
		if (room.server === 9 && room.story === 2) {
			out.total = rankingOf(room.phones, p, 'total');
			if (room.win !== null) out.total.win = room.win ? 1 : -1;
		}
		send(sock, 'get_ranking_result', out);
	});

	on('NeedGameData', (d) => {
		const game = String(d.GameName ?? '');
		send(sock, 'GetGameData', { GameData: gameData.get(game) || '' });
	});

	const requestBroadcast = (camel, d) => {
		const room = rooms.get(sock.data.room);
		if (!room) return log('(not in a room)');
		const m = { method: String(d.method ?? '0'), scene: String(d.scene ?? '0') };
		if (m.scene !== '0') setPhase(room, m.scene);
		toRoom(room, ev(camel, 'ReceiveBroadcast', 'receive_broadcast'), m);
	};
	on('RequestBroadcast', (d) => requestBroadcast(true, d));
	on('request_broadcast', (d) => requestBroadcast(false, d));
	on('ChangeState', () => { });
	on('change_state', () => { });

	// socket.io refuses an event named "disconnect" and drops the connection (the client reconnects):
	// that drop leaves the room, as the phone's "disconnect" means.
	sock.conn.on('packet', (pk) => {
		const m = pk.type === 'message' && /^2(\/[^,]*,)?\d*\["disconnect"/.exec(String(pk.data));
		if (m && (m[1] ? m[1].slice(0, -1) : '/') === sock.nsp.name && !sock.data.bye) {
			sock.data.bye = true;
			log('<- disconnect {}');
		}
	});
	sock.on('error', () => { });
	sock.on('disconnect', (reason) => {
		log(`disconnected ${sock.nsp.name} ${sock.id} (${sock.data.bye ? 'disconnect event' : reason})`);
		leave(sock);
	});
	sock.onAny((name, ...args) => log(`<- ${name} ${JSON.stringify(args[0] === undefined ? {} : args[0])}`));
}
io.on('connection', onConnection);
io.of('/game').on('connection', onConnection);

// ---------- console ----------
function command(line) {
	const w = line.trim().split(/\s+/);
	const room = rooms.get(w[1]);
	const needRoom = () => { if (!room) log(`no room ${w[1]}`); return !!room; };
	switch (w[0]) {
		case '': return;
		case 'open': {
			if (w.length < 3 || isNaN(parseInt(w[2], 10))) return log('usage: open <game> <server> [code]');
			const code = w[3] || newCode();
			if (!/^\d{6}$/.test(code) || rooms.has(code)) return log(`bad or used code ${code}`);
			const server = parseInt(w[2], 10);
			rooms.set(code, { code, game: w[1], server, camel: !SNAKE_GAMES.includes(w[1]) || server === 9,
				phones: [], gone: new Map(), kicked: new Set(), phase: PHASE.Init, win: null, story: 0 });
			return log(`room ${code} opened`);
		}
		case 'emit': {
			if (!needRoom()) return;
			const text = line.trim().split(/\s+/).slice(3).join(' ') || '{}';
			let data;
			try { data = JSON.parse(text); } catch (e) { return log(`bad json ${text}`); }
			if (w[2] === 'switch_game') room.story = GAMES.findIndex((g) => g.includes(num(data.game_index, -1)));
			return toRoom(room, w[2], data);
		}
		case 'broadcast': {
			if (!needRoom()) return;
			const m = { method: w[2] || '0', scene: w[3] || '0' };
			if (m.scene !== '0') setPhase(room, m.scene);
			return toRoom(room, ev(played(room), 'ReceiveBroadcast', 'receive_broadcast'), m);
		}
		case 'score': {
			if (!needRoom()) return;
			const p = findPhone(room, w[2]);
			if (!p) return log(`no phone ${w[2]}`);
			const n = num(w[3], 0);
			p.total += n - p.score;
			p.score = n;
			return send(p.sock, ev(played(room), 'GetScore', 'update_score_result'), { score: String(n) });
		}
		case 'win':
			if (!needRoom()) return;
			room.win = num(w[2], 0) ? 1 : 0;
			return log(`room ${room.code} win ${room.win}`);
		case 'kick': {
			if (!needRoom()) return;
			const name = w.slice(2).join(' ');
			room.kicked.add(name);
			const p = findPhone(room, name);
			if (!p) return log(`${name} will be refused`);
			send(p.sock, ev(room.camel, 'PlayerKicked', 'player_kicked'), {});
			return leave(p.sock, true);
		}
		case 'close':
			if (!needRoom()) return;
			toRoom(room, ev(room.camel, 'RoomDestroyed', 'room_destroyed'), {});
			for (const p of room.phones) p.sock.data.room = null;
			rooms.delete(room.code);
			return log(`room ${room.code} closed`);
		case 'data':
			gameData.set(w[1], w[2] || '');
			return log(`data ${w[1]} ${w[2] || ''}`);
		case 'rooms':
			if (!rooms.size) return log('no rooms');
			for (const r of rooms.values()) {
				log(`room ${r.code} ${r.game} server ${r.server} ${r.camel ? 'CamelCase' : 'snake_case'} phase ${PHASE_NAMES[r.phase]}` +
					`${r.win !== null ? ' win ' + r.win : ''} phones ${r.phones.length}`);
				for (const p of r.phones)
					log(`  ${p.idx} ${p.name} id ${p.id} chr ${p.chr} ready ${p.ready} score ${p.score} total ${p.total}`);
			}
			return;
		default:
			log(`unknown command ${w[0]}`);
	}
}
readline.createInterface({ input: process.stdin }).on('line', command);

httpServer.listen(port, '127.0.0.1', () => log(`listening on 127.0.0.1:${port}`));
