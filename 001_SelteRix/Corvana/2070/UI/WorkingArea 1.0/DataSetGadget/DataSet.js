/* Draws the chart of a data-set panel and sorts its table; every line of the templates is joined
   into one, so this code lives here, beside them. ChartData holds one line per category:
   "category;value[;value...]", and for pie charts ";;;;description" after the value. */
function drawChart(chartType) {
  var source = document.getElementById('ChartData');
  var chart = document.getElementById('Chart');
  if (!source || !chart) return;
  var lines = (source.text || source.textContent || '').split('\n'), rows = [], max = 0, sum = 0;
  for (var i = 0; i < lines.length; i++) {
    if (lines[i] === '') continue;
    var fields = lines[i].split(';'), value = parseFloat(fields[1]) || 0;
    rows.push({ label: fields[0], value: value, text: fields[1], description: fields[5] || '' });
    max = Math.max(max, Math.abs(value));
    sum += Math.abs(value);
  }
  var html = '';
  for (var j = 0; j < rows.length; j++) {
    var r = rows[j];
    if (chartType.toLowerCase() == 'pie')
      html += '<div class="slice">' + r.label + ' ' + r.description + ': ' + (sum ? Math.round(100 * Math.abs(r.value) / sum) : 0) + '%</div>';
    else
      html += '<div class="bar" style="width:' + (max ? Math.round(90 * Math.abs(r.value) / max) : 0) + '%">' + r.label + ' ' + r.text + '</div>';
  }
  chart.innerHTML = html;
}

function sortKey(text, sorter) {
  if (sorter == 'my_currency') return parseFloat(text.replace(/[^0-9,.\-]/g, '').replace(/[.,](?=\d{3}\b)/g, '').replace(',', '.')) || 0;
  if (sorter == 'my_datetime') { var p = text.split(/[-\/]/); return p.length == 3 ? p[2] + p[1] + p[0] : text; }
  return text.toLowerCase();
}

function sortTable(options) {
  var table = document.getElementById('DataTable');
  if (!table) return;
  var headers = table.tHead.rows[0].cells, body = table.tBodies[0];
  for (var c = 0; c < headers.length; c++) {
    headers[c].onclick = (function (column) {
      var ascending = true;
      return function () {
        var sorter = options.headers && options.headers[column] ? options.headers[column].sorter : '';
        var rows = [];
        for (var i = 0; i < body.rows.length; i++) rows.push(body.rows[i]);
        rows.sort(function (a, b) {
          var x = sortKey(a.cells[column].innerText || a.cells[column].textContent, sorter);
          var y = sortKey(b.cells[column].innerText || b.cells[column].textContent, sorter);
          return (x < y ? -1 : x > y ? 1 : 0) * (ascending ? 1 : -1);
        });
        ascending = !ascending;
        for (var k = 0; k < rows.length; k++) body.appendChild(rows[k]);
      };
    })(c);
  }
}
