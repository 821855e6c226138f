{
	"enable": "1",
	"date": "2024-06-01",
	"data": [
		{"title": "Emu War is here", "content": "The emus are back. Unlock the Emu War in the game menu.", "date": "2024-06-01"},
		{"title": "New hats", "content": "Five new hats for your ball in the avatar room.", "date": "2024-05-20"}
	]
}
