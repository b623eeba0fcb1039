[
  { "ID": 1, "Nama": "Sunrise", "Category": 1, "Path": "", "IsLock": 0 },
  { "ID": 2, "Nama": "Nightfall", "Category": 2, "Path": "com.example.rhythm", "IsLock": 0 },
  { "ID": 3, "Nama": "Thunder", "Category": 1, "Path": "", "IsLock": 1 },
  { "ID": 4, "Nama": "Elsewhere", "Category": 2, "Path": "com.example.other", "IsLock": 0 }
]
